/*
 * Exposes Unity's static ImageConversion functions to Lua scripts through ToLua. Register must run
 * on a LuaState before Lua can call them. Each handler follows the same path. It checks the
 * arguments on the Lua stack and calls the matching Unity method. It then pushes one result and
 * returns 1. Where Unity has overloads, the argument count picks which one is called.
 */
using System;
using LuaInterface;
using UnityEngine;

public class UnityEngine_ImageConversionWrap
{
	public static void Register(LuaState L)
	{
		// Functions registered between BeginStaticLibs and EndStaticLibs are grouped under the Lua
		// name "ImageConversion".
		L.BeginStaticLibs("ImageConversion");
		L.RegFunction("EncodeToTGA", EncodeToTGA);
		L.RegFunction("EncodeToPNG", EncodeToPNG);
		L.RegFunction("EncodeToJPG", EncodeToJPG);
		L.RegFunction("EncodeToEXR", EncodeToEXR);
		L.RegFunction("LoadImage", LoadImage);
		L.EndStaticLibs();
	}

	/// <summary>
	/// This attribute lets native Lua code call the static method as a LuaCSFunction; the int
	/// returned is the number of values pushed onto the Lua stack.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EncodeToTGA(IntPtr L)
	{
		try
		{
			// Exactly one argument is accepted, and CheckObject raises a Lua error if it is not a
			// Texture2D.
			ToLua.CheckArgsCount(L, 1);
			Texture2D tex = (Texture2D)ToLua.CheckObject(L, 1, typeof(Texture2D));
			byte[] d = ImageConversion.EncodeToTGA(tex);
			ToLua.Push(L, d);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EncodeToPNG(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			Texture2D tex = (Texture2D)ToLua.CheckObject(L, 1, typeof(Texture2D));
			byte[] d = ImageConversion.EncodeToPNG(tex);
			ToLua.Push(L, d);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EncodeToJPG(IntPtr L)
	{
		try
		{
			// One argument uses Unity's default quality; two pass a quality value, where the cast
			// truncates the Lua number, so 75.9 becomes 75.
			int count = LuaDLL.lua_gettop(L);
			if (count == 1)
			{
				Texture2D tex = (Texture2D)ToLua.CheckObject(L, 1, typeof(Texture2D));
				byte[] d = ImageConversion.EncodeToJPG(tex);
				ToLua.Push(L, d);
				return 1;
			}
			else if (count == 2)
			{
				Texture2D tex = (Texture2D)ToLua.CheckObject(L, 1, typeof(Texture2D));
				int quality = (int)LuaDLL.luaL_checknumber(L, 2);
				byte[] d = ImageConversion.EncodeToJPG(tex, quality);
				ToLua.Push(L, d);
				return 1;
			}
			else
			{
				// Any other argument count raises a Lua error instead of calling Unity.
				return LuaDLL.luaL_throw(L, "invalid arguments to method: UnityEngine.ImageConversion.EncodeToJPG");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int EncodeToEXR(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			if (count == 1)
			{
				Texture2D tex = (Texture2D)ToLua.CheckObject(L, 1, typeof(Texture2D));
				byte[] d = ImageConversion.EncodeToEXR(tex);
				ToLua.Push(L, d);
				return 1;
			}
			else if (count == 2)
			{
				Texture2D tex = (Texture2D)ToLua.CheckObject(L, 1, typeof(Texture2D));
				// The flags are read as a checked EXRFlags object rather than as a plain number.
				Texture2D.EXRFlags flags = (Texture2D.EXRFlags)ToLua.CheckObject(L, 2, typeof(Texture2D.EXRFlags));
				byte[] d = ImageConversion.EncodeToEXR(tex, flags);
				ToLua.Push(L, d);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: UnityEngine.ImageConversion.EncodeToEXR");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadImage(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			if (count == 2)
			{
				Texture2D tex = (Texture2D)ToLua.CheckObject(L, 1, typeof(Texture2D));
				// The second argument is read as a byte buffer holding the encoded image data.
				byte[] data = ToLua.CheckByteBuffer(L, 2);
				bool b = ImageConversion.LoadImage(tex, data);
				// Unity's success flag goes back to Lua as a boolean; the texture passed in is
				// filled in place.
				LuaDLL.lua_pushboolean(L, b);
				return 1;
			}
			else if (count == 3)
			{
				Texture2D tex = (Texture2D)ToLua.CheckObject(L, 1, typeof(Texture2D));
				byte[] data = ToLua.CheckByteBuffer(L, 2);
				bool markNonReadable = LuaDLL.luaL_checkboolean(L, 3);
				bool b = ImageConversion.LoadImage(tex, data, markNonReadable);
				LuaDLL.lua_pushboolean(L, b);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: UnityEngine.ImageConversion.LoadImage");
			}
		}
		catch (Exception e)
		{
			// Any C# exception becomes a Lua error rather than escaping into native code.
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
