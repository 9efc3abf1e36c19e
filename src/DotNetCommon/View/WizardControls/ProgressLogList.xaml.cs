/*
 * Drives a log list view. Whenever the items change it selects the last item and scrolls to it.
 * The copy command puts the selected entries on the clipboard. Neither column may shrink below 20
 * units.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DotNetCommon.ViewModel.Wizards.Pages;

namespace DotNetCommon.View.WizardControls
{
	/// <summary>
	/// Логика взаимодействия для ProgressLogList.xaml
	/// </summary>
	public partial class ProgressLogList
	{
		public ProgressLogList()
		{
			InitializeComponent();
			((INotifyCollectionChanged)LogLV.Items).CollectionChanged += ListView_CollectionChanged;
		}

		/// <summary>
		/// Each selected item is cast to LogTextItem and written as "time text" followed by CRLF,
		/// in selection order. An item of another type throws InvalidCastException.
		/// </summary>
		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			string text = "";
			for (int i = 0; i < LogLV.SelectedItems.Count; i++)
			{
				var line = LogLV.SelectedItems[i];
				text += string.Format("{0} {1}", ((LogTextItem)line).time, ((LogTextItem)line).logText) + "\r\n";
			}
			Clipboard.SetText(text);
		}

		/// <summary>
		/// When the time column is dragged below 20 it is set back to 20.
		/// </summary>
		private void TimeColumn_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.WidthChanged)
			{
				if (e.NewSize.Width < 20)
				{
					if (LVColumns.Columns != null)
					{
						LVColumns.Columns[0].Width = 20;
					}
				}
			}
		}

		/// <summary>
		/// This applies the same 20-unit floor to the text column, index 1.
		/// </summary>
		private void TextColumn_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.WidthChanged)
			{
				if (e.NewSize.Width < 20)
				{
					if (LVColumns.Columns != null)
					{
						LVColumns.Columns[1].Width = 20;
					}
				}
			}
		}

		/// <summary>
		/// On an empty list the index becomes -1, which clears the selection.
		/// ArgumentOutOfRangeException from this step is swallowed.
		/// </summary>
		private void ListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			try
			{
				LogLV.SelectedIndex = LogLV.Items.Count - 1;
				LogLV.ScrollIntoView(LogLV.SelectedItem);
			}
			catch (System.ArgumentOutOfRangeException)
			{
			}
		}
	}
}
