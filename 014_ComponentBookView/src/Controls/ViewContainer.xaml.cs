/*
 * Hosts one view control at a time in its Grid content. Setting CurrentViewType clears the Grid
 * and adds a new instance of that type, and both getters read the Grid's first child.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Component.BookView.Objects;
using Component.BookView.ViewPlugin;

namespace Component.BookView.Controls
{
	/// <summary>
	/// Interaction logic for ViewContainer.xaml
	/// </summary>
	public partial class ViewContainer : UserControl
	{
		public Type CurrentViewType
		{
			get
			{
				if (((Grid)Content).Children.Count == 0)
					return null;
				else return ((Grid)Content).Children[0].GetType();
			}
			set { ReplaceOldDisplayViewWithNewOne(value); }
		}
		public BookViewBase CurrentView
		{
			get
			{
				if (((Grid)Content).Children.Count == 0)
					return null;
				else return (BookViewBase)((Grid)Content).Children[0];
			}
		}
		public ViewDocument ParentViewDocument { get; private set; }
		public ViewContainer(ViewDocument document)
		{
			ParentViewDocument = document;
			InitializeComponent();
		}
		internal void ReplaceOldDisplayViewWithNewOne(Type viewType)
		{
			// The type needs a public parameterless constructor and must derive from Control, or
			// this line throws.
			var viewControl = (Control)Activator.CreateInstance(viewType);
			((Grid)Content).Children.Clear();
			// NaN means automatic size, so the view fills the Grid.
			viewControl.Width = double.NaN;
			viewControl.Height = double.NaN;
			((Grid)Content).Children.Add(viewControl);
		}
	}
}
