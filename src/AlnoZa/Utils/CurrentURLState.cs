/*
 * Lists the states of a current URL; Reading is the default zero value.
 */
namespace AlnoZa.Utils
{
	public enum CurrentURLState
	{
		Reading,
		CalculatingSize,
		Pasted,
		Unknown
	}
}
