/// <summary>
/// tolua's generated delegate registry. None of the wrapped types takes a delegate, so there is
/// nothing to register.
/// </summary>
public class DelegateFactory
{
	public static void Init()
	{
	}
}
