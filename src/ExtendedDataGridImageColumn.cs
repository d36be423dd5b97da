using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// Represents a DataGridColumnStyle control that hosts an image with optional text in cells for read-only values.
	/// </summary>
	public class ExtendedDataGridImageColumn : DataGridTextBoxColumn
	{ 
		#region Fields
		private int _space= 5;
		private int _minimumHeight= 0;
		private int _defaultImageWidth= 0;
		private int _imageHeight= 0;
		private bool _drawText= true;
		#endregion

		#region ctor+dtor
		public ExtendedDataGridImageColumn() : base()
		{
			
		}
		#endregion 

		#region Delegate
		/// <summary>
		/// Called on every paint with the column value and the row object. Returning null leaves a
		/// blank area DefaultImageWidth pixels wide in place of an image.
		/// </summary>
		public delegate Image ImageRequestedDelegate(object sender, object cellValue, object currentRow);
		#endregion

		#region Events
		public event ImageRequestedDelegate ImageRequested;
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the desired height of the image. Default is 0 that represents the same height as the cell.
		/// </summary>
		public int ImageHeight
		{
			get{return _imageHeight;}
			set{_imageHeight= value;}
		}
		/// <summary>
		/// Gets or sets whether to draw the text after the image.
		/// </summary>
		[DefaultValue(true)]
		public bool DrawText
		{
			get{return _drawText;}
			set{_drawText= value;}
		}
		/// <summary>
		/// The requested minimun height for the cell.
		/// </summary>
		[DefaultValue(0)]
		public int MinimumHeight
		{
			get{return _minimumHeight;}
			set{_minimumHeight= value;}
		}
		/// <summary>
		/// Gets or sets the space before the image. Default is 5 pixels.
		/// </summary>
		[DefaultValue(5)]
		public int Space
		{
			get{return _space;}
			set{_space= value;}
		}
		/// <summary>
		/// The width of the stub image when the image supplied by the custimized event handler is null.
		/// </summary>
		[DefaultValue(0)]
		public int DefaultImageWidth
		{
			get{return _defaultImageWidth;}
			set{_defaultImageWidth= value;}
		}
		#endregion
		
		#region Overrides
		/// <summary>
		/// Empty so the base text box never appears, which makes cells read-only.
		/// </summary>
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			// Prevent any editing in the column cells.
		}
		/// <summary>
		/// Cells are laid out from left to right: the image or blank stub, a Space-wide gap, then
		/// the text or plain background.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			// Try to get an image from the custimized event requestor
			Image img= null;
			if(ImageRequested!= null)
				img= ImageRequested(this, GetColumnValueAtRow(source, rowNum), source.List[rowNum]);
			if(img== null)
			{
				// Paint a stub image with a background color of the cell
				Rectangle imgRect= new Rectangle(bounds.X, bounds.Y, DefaultImageWidth, bounds.Height);
				g.FillRectangle(backBrush, imgRect);
				// Paint the space border
				Rectangle spcBorder= new Rectangle(bounds.X + DefaultImageWidth, bounds.Y, Space, bounds.Height);
				g.FillRectangle(backBrush, spcBorder);
				// The text area starts after the image and the gap. For example, a cell at X 0
				// with DefaultImageWidth 16 and Space 5 starts its text at X 21.
				bounds.X= bounds.X + imgRect.Width + Space;
				bounds.Width= bounds.Width - imgRect.Width - Space;
				if(this.DrawText)
					base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
				else
					g.FillRectangle(backBrush,bounds.X,bounds.Y, bounds.Width, bounds.Height);

			}
			else
			{
				// Paint the image with text
				Rectangle imgRect;
				// If the ImageHeight is set, we can't let the image escape the cell.
				if(ImageHeight > 0 )
				{
					// Only the height is forced, and no higher than the cell. The width stays the
					// image's own width, and DrawImage scales the image into that rectangle. Any
					// cell area below the image is filled with the background.
					imgRect= new Rectangle(bounds.X, bounds.Y, img.Size.Width, Math.Min(ImageHeight, bounds.Height));
					g.FillRectangle(backBrush, imgRect);
					g.DrawImage(img, imgRect);
					if(ImageHeight< bounds.Height)
					{
						Rectangle heightMargin= new Rectangle(bounds.X, bounds.Y + ImageHeight, bounds.Width, bounds.Height -this.ImageHeight);
						g.FillRectangle(backBrush, heightMargin);
					}
				}
				else
				{
					// With ImageHeight 0 or less, the image is scaled to the full cell height.
					imgRect= new Rectangle(bounds.X, bounds.Y, img.Size.Width, bounds.Height);
					g.FillRectangle(backBrush, imgRect);
					g.DrawImage(img, imgRect);
				}
				// Paint the space border
				Rectangle spcBorder= new Rectangle(bounds.X + img.Size.Width, bounds.Y, Space, bounds.Height);
				g.FillRectangle(backBrush, spcBorder);
				bounds.X= bounds.X + imgRect.Width + Space;
				bounds.Width= bounds.Width - imgRect.Width - Space;
				if(this.DrawText)
					base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
				else
					g.FillRectangle(backBrush,bounds.X,bounds.Y, bounds.Width, bounds.Height);
			}

		}
		
		/// <summary>
		/// A MinimumHeight of 0 sets no lower limit for the row.
		/// </summary>
		protected override int GetMinimumHeight()
		{
			return MinimumHeight;
		}
		#endregion
	}
}
