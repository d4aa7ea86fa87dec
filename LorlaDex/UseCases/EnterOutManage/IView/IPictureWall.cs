using System.Collections.Generic;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage.IView
{
    // 接口类--图片墙和图片墙显示的Windows窗体进行通信用的。
    public interface IPictureWall
    {
        //模糊匹配车牌
        List<string> GetFuzzyCarNo(string CarNO, int Precision);

        //模糊匹配记录
        List<EnterInfo> GetFuzzyRecord(string CarNo, int Precision);
    }
}
