// 替身：厂家框架 BraroLix.Framework.Prirebex（原库不可得）的命令枚举 PrirebexCmd.CommondCmd 与取协议头的 Header。
// 只含代码用到的命令：7D7（盒子运行状态上传）。
using FenneTec.PRIREBEXHead;
using FenneTec.QuateRix;
using System;

namespace BraroLix.Framework.Prirebex
{
    public class PrirebexCmd
    {
        /// <summary> 命令：名字是 "Head" 加十六进制命令号 </summary>
        public enum CommondCmd
        {
            Head7D7 = 0x7D7
        }
    }

    public static class Header
    {
        /// <summary> 命令的通用协议头 </summary>
        public static PRIREBEX_HEAD_Para GetHead(PrirebexCmd.CommondCmd cmd)
        {
            return PRIREBEXCommonHead.Head(Convert.ToUInt16(cmd));
        }
    }
}
