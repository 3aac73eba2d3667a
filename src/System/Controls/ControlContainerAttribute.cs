/*
 * Tags a control class with the name of the child control that acts as its content container,
 * "MainPanel" by default. GetContainer reads the attribute from the control's type, inherited ones
 * included, and then looks for a control with that name anywhere below the given control.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace BackupAgent.Utils.System.Controls
{
	[AttributeUsage( AttributeTargets.Class, AllowMultiple = false )]
	public class ControlContainerAttribute : Attribute
	{
		public const string DefaultContainer = "MainPanel";
		
		public readonly string Container = ControlContainerAttribute.DefaultContainer;
		
		public ControlContainerAttribute()
		{
		}
		
		public ControlContainerAttribute( string container )
		{
			Container = container;
		}
		
		/// <summary>
		/// Returns Form Main "Panel" defined by ControlContainerAttribuet, if not sepecified
		/// return ControlContainerAttribute.DefaultContainer.
		/// </summary>
		/// <param name="control">On form controll</param>
		/// <returns></returns>
		public static Control GetContainer( Control control )
		{
			return GetContainer( control, typeof( ControlContainerAttribute ) );
		}
		
		/// <summary>
		/// Lets subclasses look up their own attribute type; that type must derive from
		/// ControlContainerAttribute, or the cast below fails.
		/// </summary>
		protected static Control GetContainer( Control control, Type attributeType )
		{
			object[] attributes = control.GetType().GetCustomAttributes( attributeType, true );
			// Without the attribute, a new instance built through attributeType's parameterless
			// constructor supplies its default Container value.
			ControlContainerAttribute attribute = (ControlContainerAttribute)(attributes.Length > 0 
				? attributes[ 0 ] : Activator.CreateInstance( attributeType, false ));
			// Null when no descendant has that name.
			return ControlFacade.GetControl( control, attribute.Container );
		}
	}
}
