/// <summary>
/// China is the reviewed release build, OverSea the overseas one. Count stays last.
/// </summary>
public enum LocationEnum
{
	China, //正式包，过审
	OverSea, //海外包，不过审
	
	Count
}
