using System;
using System.Windows.Forms;



namespace AlnoZa.AppFxApi
{
	///<summary>
	/// Delegate intended to encapsulate Form.ShowDialog().
	///</summary>
	public delegate DialogResult DialogResultFormDelegate(Form value);
}
