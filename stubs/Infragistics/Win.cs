// Stands in for the Infragistics Windows Forms library (Infragistics.Win): appearances, editor
// data filters and the shared enums, with only the members the Well Child screens use.
using System;
using System.Drawing;

namespace Infragistics.Win
{
	public enum DefaultableBoolean { True, False }
	public enum UIElementBorderStyle { Solid, Dotted, None, Etched }
	public enum GradientStyle { Vertical, Horizontal, None }
	public enum GradientAlignment { Element }
	public enum TextTrimming { EllipsisCharacter }
	public enum HAlign { Center }
	public enum HeaderStyle { WindowsXPCommand, Standard, Default }
	public enum TextPlacement { RightOfImage, BelowImage }
	public enum ConversionDirection { EditorToOwner, OwnerToEditor, DisplayToEditor }

	/// <summary>A bag of colours and text settings. Changes repaint the controls that show it.</summary>
	public class Appearance
	{
		internal static event EventHandler AnyChanged;
		internal static void Touch() { AnyChanged?.Invoke(null, EventArgs.Empty); }

		Color _backColor, _backColor2, _borderColor, _foreColor, _foreColorDisabled;
		HAlign? _textHAlign;
		FontData _fontData;
		Image _image;

		public Color BackColor { get { return _backColor; } set { _backColor = value; Touch(); } }
		public Color BackColor2 { get { return _backColor2; } set { _backColor2 = value; Touch(); } }
		public GradientStyle BackGradientStyle { get; set; }
		public GradientAlignment BackGradientAlignment { get; set; }
		public Color BorderColor { get { return _borderColor; } set { _borderColor = value; Touch(); } }
		public Color ForeColor { get { return _foreColor; } set { _foreColor = value; Touch(); } }
		public Color ForeColorDisabled { get { return _foreColorDisabled; } set { _foreColorDisabled = value; Touch(); } }
		public TextTrimming TextTrimming { get; set; }
		public string TextHAlignAsString { get; set; }
		public HAlign TextHAlign { get { return _textHAlign ?? HAlign.Center; } set { _textHAlign = value; Touch(); } }
		internal bool HasTextHAlign { get { return _textHAlign.HasValue; } }
		public FontData FontData { get { return _fontData ?? (_fontData = new FontData()); } }
		internal bool? Bold { get { return _fontData == null || _fontData.BoldSet == null ? (bool?)null : _fontData.BoldSet == DefaultableBoolean.True; } }
		public Image Image { get { return _image; } set { _image = value; Touch(); } }
	}

	/// <summary>Font settings of an appearance; only Bold is used.</summary>
	public class FontData
	{
		internal DefaultableBoolean? BoldSet;
		public DefaultableBoolean Bold { get { return BoldSet ?? DefaultableBoolean.False; } set { BoldSet = value; Appearance.Touch(); } }
	}

	/// <summary>Converts between the value the grid's data holds and the value its editor shows.</summary>
	public interface IEditorDataFilter
	{
		object Convert(EditorDataFilterConvertArgs args);
	}

	public class EditorDataFilterConvertArgs
	{
		internal EditorDataFilterConvertArgs(ConversionDirection direction, object value)
		{
			Direction = direction;
			Value = value;
		}
		public ConversionDirection Direction { get; private set; }
		public object Value { get; private set; }
		public bool Handled { get; set; }
	}

	/// <summary>The editor of a grid column: its data filter and the ValueChanged event raised when
	/// the user changes the value in the cell.</summary>
	public class EmbeddableEditorBase
	{
		public IEditorDataFilter DataFilter { get; set; }
		public event EventHandler ValueChanged;
		internal void OnValueChanged(object sender) { ValueChanged?.Invoke(sender, EventArgs.Empty); }
	}

	/// <summary>The on-screen element of a tool; Invalidate repaints it.</summary>
	public class UIElement
	{
		readonly System.Windows.Forms.ToolStripItem _item;
		internal UIElement(System.Windows.Forms.ToolStripItem item) { _item = item; }
		public void Invalidate(bool recalcRects) { _item.Invalidate(); }
	}
}
