/*
 * Covers the Windows Forms helpers: finding controls by name through nested containers, choosing
 * the container that ControlContainerAttribute marks, reading the selected rows of a DataGrid,
 * copying and converting bitmaps, and measuring text and cutting it to a pixel width.
 */
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using BackupAgent.Utils.DataGridUtils;
using BackupAgent.Utils.System;
using BackupAgent.Utils.System.Controls;
using BackupAgent.Utils.Text;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class FormsHelperTests
	{
		/// <summary>
		/// The attribute names Body as the container even though a panel with the default container
		/// name sits directly on the form, so GetContainer must prefer the attribute.
		/// </summary>
		[ControlContainer( "Body" )]
		private class PageForm : Form
		{
			public PageForm()
			{
				Panel outer = new Panel { Name = "Outer" };
				outer.Controls.Add( new Panel { Name = "Body" } );
				Controls.Add( outer );
				Controls.Add( new Panel { Name = ControlContainerAttribute.DefaultContainer } );
			}
		}

		[Fact]
		public void ControlsAreFoundByNameAtAnyDepth()
		{
			using ( PageForm form = new PageForm() )
			{
				// GetControl finds Body inside Outer, one level below the form's own controls.
				Assert.Same( form.Controls[0].Controls[0], ControlFacade.GetControl( form, "Body" ) );
				Assert.True( ControlFacade.ContainControl( form, "Outer" ) );
				Assert.False( ControlFacade.ContainControl( form, "Missing" ) );

				Assert.Equal( "Body", ControlContainerAttribute.GetContainer( form ).Name );
				// A control without the attribute gets its child named MainPanel as its container.
				Panel plain = new Panel();
				plain.Controls.Add( new Panel { Name = "MainPanel" } );
				Assert.Equal( "MainPanel", ControlContainerAttribute.GetContainer( plain ).Name );
			}
		}

		[Fact]
		public void SelectedRowsOfADataGrid()
		{
			DataTable table = new DataTable();
			table.Columns.Add( "Name" );
			for ( int i = 0; i < 4; i++ )
				table.Rows.Add( "row " + i );

			// The grid sits on a shown form on its own STA thread, and the selecting and reading
			// run on that thread through Invoke.
			using ( Gui gui = new Gui( () =>
			{
				Form form = new Form();
				form.Controls.Add( new DataGrid { Name = "Grid", DataSource = table } );
				return form;
			} ) )
			{
				DataGrid grid = (DataGrid)gui.Form.Controls[0];
				ArrayList list = null, view = null;
				gui.Form.Invoke( (MethodInvoker)( () =>
				{
					grid.Select( 1 );
					grid.Select( 3 );
					list = DatagridHelper.GetSelectedListRows( grid );
					view = DatagridHelper.GetSelectedDataViewRows( grid );
				} ) );
				// Selecting rows 1 and 3 one after the other keeps both, and both helpers return
				// those row indexes.
				Assert.Equal( new object[] { 1, 3 }, list.ToArray() );
				Assert.Equal( new object[] { 1, 3 }, view.ToArray() );
			}
		}

		[Fact]
		public void BitmapsAreCopiedForTransparencyAndIcons()
		{
			Bitmap image = new Bitmap( 4, 4 );
			using ( Graphics g = Graphics.FromImage( image ) )
				g.Clear( Color.Red );
			image.SetPixel( 3, 3, Color.Blue );

			// CreateBitmap returns a new bitmap with the same pixels.
			Bitmap copy = GraphicUtils.CreateBitmap( image );
			Assert.NotSame( image, copy );
			Assert.Equal( Color.Blue.ToArgb(), copy.GetPixel( 3, 3 ).ToArgb() );

			// Mono's libgdiplus does not clear the key colour of a bitmap read back from BMP, so
			// only the kept pixels are checked here.
			Bitmap transparent = GraphicUtils.MakeTransparent( image );
			Assert.Equal( PixelFormat.Format32bppArgb, transparent.PixelFormat );
			Assert.Equal( Color.Blue.ToArgb(), transparent.GetPixel( 3, 3 ).ToArgb() );

			// CreateIcon keeps the 4 by 4 size of its source, and FixImageList leaves both images
			// in the list.
			Assert.Equal( new Size( 4, 4 ), GraphicUtils.CreateIcon( image, Color.Blue ).Size );

			ImageList images = new ImageList();
			images.Images.Add( image );
			images.Images.Add( copy );
			GraphicUtils.FixImageList( images );
			Assert.Equal( 2, images.Images.Count );
		}

		[Fact]
		public void TextIsMeasuredAndCutToAWidth()
		{
			using ( Label label = new Label() )
			{
				string text = "C:\\Documents\\Projects\\Backups\\2026\\December\\report.docx";
				Size size = MessageFormat.GetTextSize( text, label );
				Assert.True( size.Width > 0 && size.Height > 0 );
				Assert.Equal( Size.Empty, MessageFormat.GetTextSize( "", label ) );

				// Text that fits comes back whole. Otherwise it is cut to the start of the text
				// plus CutTextEnding, which the test takes as three characters, and the result
				// stays within the width.
				Assert.Equal( text, MessageFormat.CutText( text, label, size.Width + 10 ) );
				string cut = MessageFormat.CutText( text, label, size.Width / 2 );
				Assert.EndsWith( MessageFormat.CutTextEnding, cut );
				Assert.StartsWith( cut.Substring( 0, cut.Length - 3 ), text );
				Assert.True( MessageFormat.GetTextSize( cut, label ).Width <= size.Width / 2 );
				// A width of 0 leaves nothing, not even the ending.
				Assert.Equal( "", MessageFormat.CutText( text, label, 0 ) );

				// narrower than the first letter: the ending alone is left
				int ending = MessageFormat.GetTextSize( MessageFormat.CutTextEnding, label ).Width;
				Assert.Equal( MessageFormat.CutTextEnding, MessageFormat.CutText( "WWW", label, ending + 1 ) );
			}
		}
	}
}
