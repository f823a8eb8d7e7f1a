// Stand-in for DOTween: Model_Choose only imports DG.Tweening, and a namespace needs a type to be seen.
namespace DG.Tweening
{
	internal class DOTween
	{
	}
}
