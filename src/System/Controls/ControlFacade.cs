/*
 * Depth-first search of a control tree by Name: each child is compared and, if it does not match,
 * searched recursively before its next sibling, so the first match in that order wins; null means
 * no match.
 */
using System.Windows.Forms;

namespace BackupAgent.Utils.System.Controls
{
	public sealed class ControlFacade
	{
		public static Control GetControl( Control parent, string controlName )
		{
			Control control = null;

            foreach (Control child in parent.Controls)
            {
                if (child.Name == controlName)
                {
                    control = child;
                    break;
                }

                control = GetControl(child, controlName);
                if (control != null)
                {
                    break;
                }
            }

			return control;
		}
		
		public static bool ContainControl( Control parent, string controlName )
		{
			return GetControl( parent, controlName ) != null;
		}
	}
}
