/// <summary>
/// This class provides the functionallity to run the Options screen. 
/// It extends the abstract OptionsManager class.
/// </summary>
public class IXSOptionsManager : OptionsManager
{
	/// <summary>
	/// A second call is ignored once the screen has been initialised.
	/// </summary>
	public override void Init()
	{
		 if(initialized)
			return;
		base.Init();
	}
}
