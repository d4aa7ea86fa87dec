using LorlaDex.Infrastructures.View.BaseControl;
using System.Drawing;
using System.Windows.Forms;

namespace LorlaDex.Infrastructures.View.Main
{
    /// <summary>
    /// 主窗口：各视图放在 UCTabControl 的页签里
    /// </summary>
    public class MainForm : Form
    {
        private readonly UCTabControl m_tabControl;

        public MainForm()
        {
            Text = "LorlaDex 停车场盒子";
            Size = new Size(1024, 768);
            m_tabControl = new UCTabControl { Dock = DockStyle.Fill };
            m_tabControl.TabPages.Add(new TabPage("车道监控"));
            Controls.Add(m_tabControl);
        }
    }
}
