using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using DotNetCommon.ViewModel.FileSystem;

namespace DotNetCommon.Utils
{
	public static class DaemonToolsExtensions
	{
		public static void SelectItem(this ItemsControl parentContainer, List<FSItem> path)
		{
			if (path.Count==0)
				return;
			var head=path.First();
			var tail=path.GetRange(1, path.Count-1);

			var itemContainer=parentContainer.ItemContainerGenerator.ContainerFromItem(head) as TreeViewItem;

			// A container with no children, or the last one in path, is the target node and gets
			// selected, even if entries remain in path.
			if (itemContainer!=null && (itemContainer.Items.Count==0 || tail.Count==0))
			{
				itemContainer.IsSelected=true;
				// The non-public Select(true) is called through reflection so the tree updates its
				// selected item and focus, not just the flag.
				typeof(TreeViewItem).GetMethod("Select", BindingFlags.Instance|BindingFlags.NonPublic).Invoke(itemContainer, new object[] {true});
			}
			
			else
			if (itemContainer!=null)
			{
				// Child containers may not exist until the node is generated. The handler removes
				// itself once the containers have been generated.
				if (itemContainer.ItemContainerGenerator.Status!=GeneratorStatus.ContainersGenerated)
				{
					EventHandler handler=null;
					handler=delegate(object sender, EventArgs e)
					{
						if (itemContainer.ItemContainerGenerator.Status!=GeneratorStatus.ContainersGenerated)
							return;
						itemContainer.ItemContainerGenerator.StatusChanged-=handler;
						SelectItem(itemContainer, tail);
					};
					itemContainer.ItemContainerGenerator.StatusChanged+=handler;
				}
				else
				{
					SelectItem(itemContainer, tail);
				}
			}

		}

		public static List<FSItem> FindPathForItem(this FSItem parent, FSItem child)
		{
			var path=new List<FSItem>();

			// The path runs from the root down to child. When child is null or has no parent,
			// parent alone is the result.
			if (child!=null&&child.Parent!=null)
			{
				path.Add(child);
				var next=child.Parent;
				while (next!=null)
				{
					path.Insert(0, next);
					next=next.Parent;
				}
			}

			else
				path.Add(parent);

			return path;
		}
	}
}
