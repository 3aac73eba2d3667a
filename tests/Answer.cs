using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace BackupAgent.Utils.Tests
{
	/// <summary>
	/// Runs something that shows a modal box and answers the box as a person would, keeping its
	/// caption and, for a message box, its text (Mono's MessageBox keeps it in msgbox_text).
	/// </summary>
	public sealed class Answer
	{
		public string Caption;
		public string Message;
		public Type BoxType;

		public static Answer With<T>( DialogResult result, Func<T> show, out T value )
		{
			Answer answer = new Answer();
			Thread person = new Thread( () =>
			{
				Form box = null;
				Wait.Until( () => ( box = Application.OpenForms.Cast<Form>().FirstOrDefault( f => f.Modal && f.Visible ) ) != null );
				if ( box == null )
					return;
				answer.BoxType = box.GetType();
				answer.Caption = box.Text;
				FieldInfo text = box.GetType().GetField( "msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic );
				answer.Message = text == null ? null : (string)text.GetValue( box );
				box.Invoke( (MethodInvoker)( () => box.DialogResult = result ) );
			} );
			person.Start();
			value = show();
			person.Join();
			return answer;
		}

		public static Answer With( DialogResult result, Action show )
		{
			bool done;
			return With( result, () => { show(); return true; }, out done );
		}
	}
}
