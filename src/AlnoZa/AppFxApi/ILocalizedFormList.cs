/*
 * Declares a collection that only adds and removes ILocalizable forms.
 */
using System.Windows.Forms;
using AlnoZa;
using AlnoZa.Languages;

namespace AlnoZa.AppFxApi
{
	public interface ILocalizedFormList
	{
		void Add(ILocalizable form);
		void Remove(ILocalizable form);
	}
}
