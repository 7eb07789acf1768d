using LuaInterface;

/// <summary>
/// tolua's generated binder: registers the wrapped C# types under their Lua modules, so scripts
/// reach them as ByteBuffer, UnityEngine.ImageConversion and Spine.Unity.SkeletonDataAsset.
/// </summary>
public static class LuaBinder
{
	public static void Bind(LuaState L)
	{
		L.BeginModule(null);
		ByteBufferWrap.Register(L);
		L.BeginModule("UnityEngine");
		UnityEngine_ImageConversionWrap.Register(L);
		L.EndModule();
		L.BeginModule("Spine");
		L.BeginModule("Unity");
		Spine_Unity_SkeletonDataAssetWrap.Register(L);
		L.EndModule();
		L.EndModule();
		L.EndModule();
	}
}
