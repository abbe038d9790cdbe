/*
 * Contract for something that can be eaten and that reports a count.
 */
namespace UndeadCityRun
{
	public interface UdIEtableMeat
	{
		void BeEaten();
		
		int Count
		{
			get;
		}
	}
}
