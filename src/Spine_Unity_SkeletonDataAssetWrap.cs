/// <summary>
/// Exposes Spine.Unity.SkeletonDataAsset to Lua through the ToLua binding layer. Register declares
/// the class with ScriptableObject as its base and binds method wrappers, a constructor, equality,
/// string conversion and field accessors by name. Each wrapper is a static callback that receives
/// the raw Lua state pointer, reads its arguments from the Lua stack by index, calls the matching
/// member on the C# object, pushes any result, and returns how many values it pushed. Any C#
/// exception is caught and converted into a Lua error. Property setters read the target from stack
/// index 1 and the new value from index 2.
/// </summary>
public class Spine_Unity_SkeletonDataAssetWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Passing ScriptableObject as the base type lets Lua code reach inherited members through
		// the base class metatable. Every registration below must sit between this call and
		// EndClass.
		L.BeginClass(typeof(Spine.Unity.SkeletonDataAsset), typeof(UnityEngine.ScriptableObject), null);
		L.RegFunction("CreateRuntimeInstance", CreateRuntimeInstance);
		L.RegFunction("Clear", Clear);
		L.RegFunction("GetAnimationStateData", GetAnimationStateData);
		L.RegFunction("GetSkeletonData", GetSkeletonData);
		L.RegFunction("FillStateData", FillStateData);
		// Lua code creates instances as SkeletonDataAsset.New(), which is routed to the
		// constructor wrapper below.
		L.RegFunction("New", _CreateSpine_Unity_SkeletonDataAsset);
		// Equality goes through the UnityEngine.Object == operator rather than raw userdata
		// identity, so Lua's == follows Unity's comparison rules.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.RegVar("atlasAssets", get_atlasAssets, set_atlasAssets);
		L.RegVar("scale", get_scale, set_scale);
		L.RegVar("skeletonJSON", get_skeletonJSON, set_skeletonJSON);
		L.RegVar("skeletonDataModifiers", get_skeletonDataModifiers, set_skeletonDataModifiers);
		L.RegVar("fromAnimation", get_fromAnimation, set_fromAnimation);
		L.RegVar("toAnimation", get_toAnimation, set_toAnimation);
		L.RegVar("duration", get_duration, set_duration);
		L.RegVar("defaultMix", get_defaultMix, set_defaultMix);
		L.RegVar("controller", get_controller, set_controller);
		// The null setter makes IsLoaded read-only from Lua.
		L.RegVar("IsLoaded", get_IsLoaded, null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateSpine_Unity_SkeletonDataAsset(System.IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments on the stack. The constructor accepts only
			// zero, so New(x) with any argument raises an error.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				Spine.Unity.SkeletonDataAsset obj = new Spine.Unity.SkeletonDataAsset();
				LuaInterface.ToLua.Push(L, obj);
				return 1;
			}
			else
			{
				// luaL_throw raises a Lua error with this message, and its return value is passed
				// back as the callback's result.
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Spine.Unity.SkeletonDataAsset.New");
			}
		}
		catch (System.Exception e)
		{
			// The exception becomes a Lua error here, so it does not propagate out of the callback
			// into the native Lua caller.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int CreateRuntimeInstance(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Overloads are picked by argument count, then by CheckTypes on the arguments from
			// index 2 onward. Index 1 is not part of the dispatch and is checked strictly as a
			// TextAsset inside each branch. For example, CreateRuntimeInstance(json, atlas, true)
			// has count 3 and a single atlas at index 2, so it takes this branch. Passing a Lua
			// array of atlases instead falls through to the next branch.
			if (count == 3 && LuaInterface.TypeChecker.CheckTypes<Spine.Unity.AtlasAssetBase, bool>(L, 2))
			{
				UnityEngine.TextAsset arg0 = (UnityEngine.TextAsset)LuaInterface.ToLua.CheckObject<UnityEngine.TextAsset>(L, 1);
				Spine.Unity.AtlasAssetBase arg1 = (Spine.Unity.AtlasAssetBase)LuaInterface.ToLua.ToObject(L, 2);
				// lua_toboolean follows Lua truthiness: nil and false give false, and any other
				// value gives true.
				bool arg2 = LuaInterface.LuaDLL.lua_toboolean(L, 3);
				Spine.Unity.SkeletonDataAsset obj = Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance(arg0, arg1, arg2);
				LuaInterface.ToLua.Push(L, obj);
				return 1;
			}
			else if (count == 3 && LuaInterface.TypeChecker.CheckTypes<Spine.Unity.AtlasAssetBase[], bool>(L, 2))
			{
				UnityEngine.TextAsset arg0 = (UnityEngine.TextAsset)LuaInterface.ToLua.CheckObject<UnityEngine.TextAsset>(L, 1);
				// ToObjectArray converts the value at index 2 into a C# AtlasAssetBase array for
				// the array overload.
				Spine.Unity.AtlasAssetBase[] arg1 = LuaInterface.ToLua.ToObjectArray<Spine.Unity.AtlasAssetBase>(L, 2);
				bool arg2 = LuaInterface.LuaDLL.lua_toboolean(L, 3);
				Spine.Unity.SkeletonDataAsset obj = Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance(arg0, arg1, arg2);
				LuaInterface.ToLua.Push(L, obj);
				return 1;
			}
			else if (count == 4 && LuaInterface.TypeChecker.CheckTypes<Spine.Unity.AtlasAssetBase, bool, float>(L, 2))
			{
				UnityEngine.TextAsset arg0 = (UnityEngine.TextAsset)LuaInterface.ToLua.CheckObject<UnityEngine.TextAsset>(L, 1);
				Spine.Unity.AtlasAssetBase arg1 = (Spine.Unity.AtlasAssetBase)LuaInterface.ToLua.ToObject(L, 2);
				bool arg2 = LuaInterface.LuaDLL.lua_toboolean(L, 3);
				// Lua numbers arrive as double and are narrowed to float, so very precise values
				// lose digits.
				float arg3 = (float)LuaInterface.LuaDLL.lua_tonumber(L, 4);
				Spine.Unity.SkeletonDataAsset obj = Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance(arg0, arg1, arg2, arg3);
				LuaInterface.ToLua.Push(L, obj);
				return 1;
			}
			else if (count == 4 && LuaInterface.TypeChecker.CheckTypes<Spine.Unity.AtlasAssetBase[], bool, float>(L, 2))
			{
				UnityEngine.TextAsset arg0 = (UnityEngine.TextAsset)LuaInterface.ToLua.CheckObject<UnityEngine.TextAsset>(L, 1);
				Spine.Unity.AtlasAssetBase[] arg1 = LuaInterface.ToLua.ToObjectArray<Spine.Unity.AtlasAssetBase>(L, 2);
				bool arg2 = LuaInterface.LuaDLL.lua_toboolean(L, 3);
				float arg3 = (float)LuaInterface.LuaDLL.lua_tonumber(L, 4);
				Spine.Unity.SkeletonDataAsset obj = Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance(arg0, arg1, arg2, arg3);
				LuaInterface.ToLua.Push(L, obj);
				return 1;
			}
			else
			{
				// This is reached for any other count, or when the types at indexes 2 onward match
				// none of the four forms.
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: Spine.Unity.SkeletonDataAsset.CreateRuntimeInstance");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Clear(System.IntPtr L)
	{
		try
		{
			// Exactly one argument, the instance, is required, so Lua code must call obj:Clear()
			// with colon syntax. The wrapper returns 0 because Clear has no result.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)LuaInterface.ToLua.CheckObject<Spine.Unity.SkeletonDataAsset>(L, 1);
			obj.Clear();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetAnimationStateData(System.IntPtr L)
	{
		try
		{
			// Only the instance is accepted. A call with extra arguments raises an error instead
			// of ignoring them.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)LuaInterface.ToLua.CheckObject<Spine.Unity.SkeletonDataAsset>(L, 1);
			Spine.AnimationStateData o = obj.GetAnimationStateData();
			// PushObject is used for the plain C# AnimationStateData, which is not a Unity object.
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetSkeletonData(System.IntPtr L)
	{
		try
		{
			// Both the instance and the quiet flag are required, as in obj:GetSkeletonData(true).
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)LuaInterface.ToLua.CheckObject<Spine.Unity.SkeletonDataAsset>(L, 1);
			// luaL_checkboolean raises an error unless index 2 holds a boolean. This is stricter
			// than the lua_toboolean used in CreateRuntimeInstance.
			bool quiet = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			Spine.SkeletonData o = obj.GetSkeletonData(quiet);
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int FillStateData(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)LuaInterface.ToLua.CheckObject<Spine.Unity.SkeletonDataAsset>(L, 1);
			// FillStateData is called for its side effect on the asset, so nothing is pushed back
			// to Lua.
			obj.FillStateData();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// ToObject is used without a type check, so nil gives null. Two nils, or a nil and a
			// destroyed Unity object, compare equal under Unity's overloaded ==. A non-Unity
			// userdata fails the cast, and the catch turns that into a Lua error.
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_atlasAssets(System.IntPtr L)
	{
		// o is declared outside the try so the catch can pass it to toluaL_exception together with
		// the nil-index message for this field.
		object o = null;

		try
		{
			// Index 1 is the instance the field is read from. If it is not a SkeletonDataAsset,
			// the cast throws and the catch reports the error.
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.AtlasAssetBase[] ret = ((Spine.Unity.SkeletonDataAsset)o).atlasAssets;
			// The atlas array is pushed as a single value, so Lua receives one object for the
			// whole array.
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index atlasAssets on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_scale(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// The float field is pushed as a Lua number.
			float ret = ((Spine.Unity.SkeletonDataAsset)o).scale;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index scale on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_skeletonJSON(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// skeletonJSON is pushed as a Unity TextAsset through the generic Push.
			UnityEngine.TextAsset ret = ((Spine.Unity.SkeletonDataAsset)o).skeletonJSON;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index skeletonJSON on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_skeletonDataModifiers(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			System.Collections.Generic.List<Spine.Unity.SkeletonDataModifierAsset> ret = ((Spine.Unity.SkeletonDataAsset)o).skeletonDataModifiers;
			// PushSealed pushes the List with its exact generic type.
			LuaInterface.ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index skeletonDataModifiers on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_fromAnimation(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// The string array is pushed as one value rather than as separate strings.
			string[] ret = ((Spine.Unity.SkeletonDataAsset)o).fromAnimation;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index fromAnimation on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_toAnimation(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			string[] ret = ((Spine.Unity.SkeletonDataAsset)o).toAnimation;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index toAnimation on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_duration(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// duration is read as a float array and pushed as one value.
			float[] ret = ((Spine.Unity.SkeletonDataAsset)o).duration;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index duration on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_defaultMix(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			float ret = ((Spine.Unity.SkeletonDataAsset)o).defaultMix;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index defaultMix on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_controller(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// The controller is pushed as a Unity RuntimeAnimatorController.
			UnityEngine.RuntimeAnimatorController ret = ((Spine.Unity.SkeletonDataAsset)o).controller;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index controller on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_IsLoaded(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// IsLoaded is a bool on the C# side and reaches Lua as a native boolean.
			bool ret = ((Spine.Unity.SkeletonDataAsset)o).IsLoaded;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index IsLoaded on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_atlasAssets(System.IntPtr L)
	{
		object o = null;

		try
		{
			// Setters take the target from index 1 and the new value from index 2, so
			// obj.atlasAssets = t in Lua reaches here with obj and t.
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)o;
			// CheckObjectArray raises an error if index 2 cannot be converted to an AtlasAssetBase
			// array.
			Spine.Unity.AtlasAssetBase[] arg0 = LuaInterface.ToLua.CheckObjectArray<Spine.Unity.AtlasAssetBase>(L, 2);
			obj.atlasAssets = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index atlasAssets on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_scale(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)o;
			// luaL_checknumber raises an error for non-numeric values. The double result is
			// narrowed to float before it is stored.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.scale = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index scale on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_skeletonJSON(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)o;
			// CheckObject<TextAsset> checks the type of the new value before it is assigned.
			UnityEngine.TextAsset arg0 = (UnityEngine.TextAsset)LuaInterface.ToLua.CheckObject<UnityEngine.TextAsset>(L, 2);
			obj.skeletonJSON = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index skeletonJSON on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_skeletonDataModifiers(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)o;
			// This uses the non-generic CheckObject overload, which takes an explicit Type, for
			// the generic List, and casts its result.
			System.Collections.Generic.List<Spine.Unity.SkeletonDataModifierAsset> arg0 = (System.Collections.Generic.List<Spine.Unity.SkeletonDataModifierAsset>)LuaInterface.ToLua.CheckObject(L, 2, typeof(System.Collections.Generic.List<Spine.Unity.SkeletonDataModifierAsset>));
			obj.skeletonDataModifiers = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index skeletonDataModifiers on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_fromAnimation(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)o;
			// CheckStringArray requires index 2 to convert to a string array, otherwise it raises
			// a Lua error.
			string[] arg0 = LuaInterface.ToLua.CheckStringArray(L, 2);
			obj.fromAnimation = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index fromAnimation on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_toAnimation(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)o;
			// toAnimation is converted the same way as fromAnimation.
			string[] arg0 = LuaInterface.ToLua.CheckStringArray(L, 2);
			obj.toAnimation = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index toAnimation on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_duration(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)o;
			// Each element of the incoming array is read as a number and stored as a float.
			float[] arg0 = LuaInterface.ToLua.CheckNumberArray<float>(L, 2);
			obj.duration = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index duration on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_defaultMix(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)o;
			// As with scale, the Lua number is narrowed from double to float before it is
			// assigned.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.defaultMix = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index defaultMix on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_controller(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			Spine.Unity.SkeletonDataAsset obj = (Spine.Unity.SkeletonDataAsset)o;
			// The new controller must pass the RuntimeAnimatorController type check before it
			// replaces the current one.
			UnityEngine.RuntimeAnimatorController arg0 = (UnityEngine.RuntimeAnimatorController)LuaInterface.ToLua.CheckObject<UnityEngine.RuntimeAnimatorController>(L, 2);
			obj.controller = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index controller on a nil value");
		}
	}
}
