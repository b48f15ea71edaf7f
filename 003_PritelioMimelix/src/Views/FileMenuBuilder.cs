/*
 * Collects menu items and separators in insertion order. Build then gives them consecutive tab
 * indices and returns them.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using JetBrains.Annotations;
using Pritelio.Atlanta.MVVM;

namespace Pritelio.Mimelix.Views
{
	public class FileMenuBuilder
	{
		private readonly List<Control> menuItems = new List<Control>();
		public int ItemCount
		{
			get
			{
				return menuItems.Count;
			}
		}
		
		public void AddItem( string text, RelayCommand click )
		{
			var menuItem = new MenuItem
					{
						Header = text,
						Command = click
					};
			AddItem( menuItem );
		}

		public void AddItem( Control menuItem )
		{
			menuItems.Add( menuItem );
		}

		public void AddRange( IEnumerable<Control> items )
		{
			menuItems.AddRange( items );
		}

		public void AddSeparator()
		{
			menuItems.Add( new Separator() );
		}

		[NotNull]
		public IEnumerable<Control> Build()
		{
			// Numbering starts at 2 and includes separators; three entries get 2, 3 and 4. The
			// returned sequence is the internal list itself, not a copy.
			int currentTabIndex = 2;
			foreach( var item in menuItems )
			{
				item.TabIndex = currentTabIndex++;
			}
			return menuItems;
		}
	}
}
