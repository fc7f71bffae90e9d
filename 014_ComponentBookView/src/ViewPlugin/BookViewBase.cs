using System.Windows.Controls;
using Component.BookView.Configuration;
using Component.BookView.Objects;
using Bible.Module.Common.Plugin.Commands;

namespace Component.BookView.ViewPlugin
{
	public class BookViewBase : UserControl
	{
		DisplayConfiguration _displayConfiguration;
		bool _lineWrap;
		/// <summary>
		/// Set between BeginInit and EndInit so that settings assigned during construction do not
		/// each trigger a refresh.
		/// </summary>
		bool _isBeingInitialised;
		//shortcut button property is used for various controls to know the commands they need to execute (which can be found in the module's command collection)
		public virtual CommandToolItem ActivatingButton { get; private set; }
		public virtual DisplayConfiguration DisplayConfiguration
		{
			get { return _displayConfiguration; }
			set
			{
				_displayConfiguration = value;
				// Outside initialisation, every assignment refreshes the view, even when the value
				// is unchanged.
				if (!_isBeingInitialised)
					OnRefreshView();
			}
		}
		//determines whether the text in a control 
		//is wrapped at the control boundary so that 
		//it can all be read eaiser by the user
		public virtual bool LineWrap
		{
			get { return _lineWrap; }
			set
			{
				_lineWrap = value;
				if (!_isBeingInitialised)
					OnRefreshView();
			}
		}

		//this call is used to record when the control is being initialised, so that 
		//the method does not make unecessary calls when the control is being
		//initialised
		public override void BeginInit()
		{
			base.BeginInit();
			_isBeingInitialised = true;
		}
		/// <summary>
		/// EndInit only clears the flag and does not refresh, so values set during initialisation
		/// are shown only on a later refresh.
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();
			_isBeingInitialised = false;
		}
		public virtual void ShowBookText(ViewDisplayArguments viewDisplayArgs)
		{
		}
		//forces the control to refresh its text display
		public virtual void OnRefreshView()
		{
		}
	}
}
