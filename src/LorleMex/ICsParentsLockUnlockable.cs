/*
 * Contract for something behind a parents lock screen: it is told of open attempts and of opening,
 * and whether that lock screen ended locked or unlocked.
 */
namespace LorleMex
{
	public interface ICsParentsLockUnlockable
	{
		void OnOpen();
        void OnTryingToOpen();
		void OnParentsLockLocked(CsParentsLockScreen parentsLockScreen);
		void OnParentsLockUnlocked(CsParentsLockScreen parentsLockScreen);
	}
}
