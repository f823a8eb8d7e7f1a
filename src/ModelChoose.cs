/*
 * Two values; Model_TakePhoto passes ModelChoose to Enter_ModelChoose when going back.
 */
namespace FenbeLio
{
	public enum ModelChoose
	{
		InputName,
		ModelChoose
	}
}
