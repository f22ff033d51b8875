// Stands in for the Infragistics label control (Infragistics.Win.Misc.UltraLabel), on a plain
// Windows Forms Label: multi-line text, a background colour and simple borders.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
	/// <summary>
	/// Windows Forms Label that, after its text, paints an outer border at its edge and an inner
	/// one a pixel inside, each solid, dotted or etched.
	/// </summary>
	public class UltraLabel : Label
	{
		UIElementBorderStyle _inner = UIElementBorderStyle.None, _outer = UIElementBorderStyle.None;

		public UltraLabel()
		{
			UseMnemonic = false;
			AutoSize = false;
			Padding = new Padding(2);
		}

		public Color BackColorInternal { get { return BackColor; } set { BackColor = value; } }
		public UIElementBorderStyle BorderStyleInner { get { return _inner; } set { _inner = value; Invalidate(); } }
		public UIElementBorderStyle BorderStyleOuter { get { return _outer; } set { _outer = value; Invalidate(); } }
		public Size InnerBorderPadding { get { return new Size(Padding.Left, Padding.Top); } set { Padding = new Padding(value.Width, value.Height, value.Width, value.Height); } }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			DrawBorder(e.Graphics, _outer, new Rectangle(0, 0, Width - 1, Height - 1));
			DrawBorder(e.Graphics, _inner, new Rectangle(1, 1, Width - 3, Height - 3));
		}

		static void DrawBorder(Graphics g, UIElementBorderStyle style, Rectangle r)
		{
			if (style == UIElementBorderStyle.None || r.Width <= 0 || r.Height <= 0) return;
			if (style == UIElementBorderStyle.Etched)
			{
				ControlPaint.DrawBorder3D(g, new Rectangle(r.X, r.Y, r.Width + 1, r.Height + 1), Border3DStyle.Etched);
				return;
			}
			using (Pen pen = new Pen(SystemColors.ControlDark))
			{
				if (style == UIElementBorderStyle.Dotted) pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				g.DrawRectangle(pen, r);
			}
		}
	}
}
