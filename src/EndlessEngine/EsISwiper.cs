/*
 * Contract for handling left and right swipe input.
 */
namespace EndlessEngine
{
	public interface EsISwiper
	{
		void SwipeLeft();
		
		void SwipeRight();
	}
}
