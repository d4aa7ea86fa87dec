/*
 * A tab control that paints its own tab headers. In owner-draw mode, every DrawItem event first
 * fills the whole client area white and then repaints every tab header. Unselected tabs get a flat
 * rectangle in the page's back color with black text; the selected tab gets a filled shape,
 * rounded on top, with white text. A blue line is then drawn under the first tab. The two
 * rectangle fields are scratch state that is overwritten during each paint.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace LorlaDex.Infrastructures.View.BaseControl
{
    public class UCTabControl : TabControl
    {
        private Rectangle m_TabRect;
        private Rectangle m_TabClientRect;

        private System.ComponentModel.IContainer components;

        public UCTabControl()
        {
            InitializeComponent();

            // OwnerDrawFixed makes the control raise DrawItem, which is what routes painting
            // through OnDrawItem.
            this.DrawMode = TabDrawMode.OwnerDrawFixed;

        }

        public UCTabControl(System.ComponentModel.IContainer container)

        {

            // Required for Windows.Forms Class Composition Designer support

            container.Add(this);

            InitializeComponent();

            DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            // The background is painted first, because filling the client rectangle afterwards
            // would cover the tabs.
            DrawTabBackground(e);
            DrawTabStyle(e);
        }

        private void DrawTabStyle(DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;

            for (int i = 0; i < this.TabCount; i++)
            {
                if (this.SelectedIndex != i)
                {
                    m_TabRect = GetTabRect(i);
                    // This extends the fill 2 pixels to the right of the bounds that GetTabRect
                    // reports.
                    m_TabRect.Width += 2;
                    using (Brush bd = new SolidBrush(TabPages[i].BackColor))
                        g.FillRectangle(bd, m_TabRect);

                    // The text starts at the tab's left edge and is centred vertically; for
                    // example, a height of 20 with a font height of 12 puts it at Y + 4.
                    using (Brush fc = new SolidBrush(Color.Black))
                        g.DrawString(TabPages[i].Text, TabPages[i].Font, fc, new PointF(m_TabRect.X, m_TabRect.Y + (m_TabRect.Height - TabPages[i].Font.Height) / 2f));
                }
                else
                {
                    m_TabRect = GetTabRect(this.SelectedIndex);
                    m_TabRect.Width += 2;
                    using (Brush selbd = new SolidBrush(Color.FromArgb(124, 183, 251)))
                    using (GraphicsPath path = CreateRoundedRectanglePath(m_TabRect, 4))
                        g.FillPath(selbd, path);

                    using (Brush selfc = new SolidBrush(Color.White))
                        g.DrawString(TabPages[i].Text, TabPages[i].Font, selfc, new PointF(m_TabRect.X, m_TabRect.Y + (m_TabRect.Height - TabPages[i].Font.Height) / 2f));
                }
            }

            Pen p = new Pen(Color.FromArgb(54, 122, 184), 1);
            m_TabRect = GetTabRect(0);
            // The line runs along the bottom edge of the first tab, starting at its left edge and
            // spanning the width of the first page.
            g.DrawLine(p, new Point(m_TabRect.X, m_TabRect.Y + m_TabRect.Height), new Point(m_TabRect.X + TabPages[0].Width, m_TabRect.Y + m_TabRect.Height));
            p.Dispose();
        }

        private void DrawTabBackground(DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;

            m_TabClientRect = this.ClientRectangle;

            using (Brush bkgnd = new SolidBrush(Color.White))
                g.FillRectangle(bkgnd,m_TabClientRect);
        }

        private GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
        {
            GraphicsPath roundedRect =new GraphicsPath();
            // Only the top corners are arcs (radius 4 gives 8x8 arc boxes); the sides and bottom
            // are straight lines, so the bottom stays square.
            roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius, rect.Y);
            roundedRect.AddArc(rect.Right - cornerRadius * 2, rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            roundedRect.AddLine(rect.Right, rect.Y + cornerRadius, rect.Right, rect.Bottom);
            roundedRect.AddLine(rect.Right, rect.Bottom, rect.X, rect.Bottom);
            roundedRect.AddLine(rect.X, rect.Bottom, rect.X, rect.Y + cornerRadius);
            return roundedRect;
        }

        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal; the base class is
            // disposed in either case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // UCTabControl
            this.ResumeLayout(false);
        }

    }
}
