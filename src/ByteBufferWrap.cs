/// <summary>
/// Exposes the ByteBuffer class to Lua through the tolua binding layer. Register declares a Lua
/// class whose entries point at the static callbacks below, and Lua calls reach C# through those
/// callbacks. Most callbacks follow one pattern: check the argument count, take the ByteBuffer from
/// stack slot 1, convert the remaining Lua arguments to C# types, call the matching ByteBuffer
/// method, and push any result. Each returns how many values it left on the Lua stack, and catches
/// exceptions inside its try so they surface in Lua as errors. No state is kept here; all data
/// lives in the ByteBuffer instances.
/// </summary>
public class ByteBufferWrap
{
    /// <summary>
    /// Must run against a LuaState before Lua code can use ByteBuffer. BeginClass opens the class
    /// table with System.Object as its base, and every RegFunction and RegVar call attaches to that
    /// open table, so all registrations have to stay between BeginClass and EndClass.
    /// </summary>
    public static void Register(LuaInterface.LuaState L)
    {
        L.BeginClass(typeof(ByteBuffer), typeof(System.Object));
        L.RegFunction("toBytes", toBytes);
        L.RegFunction("writeBool", writeBool);
        L.RegFunction("writeByte", writeByte);
        L.RegFunction("writeSByte", writeSByte);
        L.RegFunction("writeShort", writeShort);
        L.RegFunction("writeUShort", writeUShort);
        L.RegFunction("writeInt", writeInt);
        L.RegFunction("writeUInt", writeUInt);
        L.RegFunction("writeLong", writeLong);
        L.RegFunction("writeULong", writeULong);
        L.RegFunction("writeFloat", writeFloat);
        L.RegFunction("writeDouble", writeDouble);
        L.RegFunction("writeBytes", writeBytes);
        L.RegFunction("writeLength", writeLength);
        L.RegFunction("writeString", writeString);
        L.RegFunction("readBool", readBool);
        L.RegFunction("readByte", readByte);
        L.RegFunction("readSByte", readSByte);
        L.RegFunction("readShort", readShort);
        L.RegFunction("readUShort", readUShort);
        L.RegFunction("readInt", readInt);
        L.RegFunction("readUInt", readUInt);
        L.RegFunction("readLong", readLong);
        L.RegFunction("readULong", readULong);
        L.RegFunction("readFloat", readFloat);
        L.RegFunction("readDouble", readDouble);
        L.RegFunction("readLength", readLength);
        L.RegFunction("readString", readString);
        // Lua code constructs instances with ByteBuffer.New(...). That call goes to
        // _CreateByteBuffer, which picks a constructor by argument count rather than by argument
        // types.
        L.RegFunction("New", _CreateByteBuffer);
        // __tostring is the Lua metamethod behind tostring(), served here by the shared
        // ToLua.op_ToString handler instead of a ByteBuffer-specific callback.
        L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
        // Passing null as the setter leaves length readable but not assignable from Lua; only
        // get_length is wired.
        L.RegVar("length", get_length, null);
        L.EndClass();
    }

    /// <summary>
    /// The attribute marks the static method as a LuaCSFunction that native Lua code invokes
    /// directly, which ahead-of-time compiled builds need to produce a callable entry point. Every
    /// callback in this class carries it.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int _CreateByteBuffer(System.IntPtr L)
    {
        try
        {
            // lua_gettop gives the argument count. New is called with a dot, not a colon, so no
            // self sits on the stack: ByteBuffer.New() gives 0 and ByteBuffer.New(data) gives 1.
            int count = LuaInterface.LuaDLL.lua_gettop(L);

            if (count == 0)
            {
                ByteBuffer obj = new ByteBuffer();
                LuaInterface.ToLua.PushObject(L, obj);
                // Returning 1 tells Lua that exactly one value, the new object, was pushed as the
                // call's result.
                return 1;
            }
            else if (count == 1)
            {
                // The single argument is turned into a byte array by ToLua.CheckByteBuffer and
                // handed to the ByteBuffer(byte[]) constructor.
                byte[] arg0 = LuaInterface.ToLua.CheckByteBuffer(L, 1);
                ByteBuffer obj = new ByteBuffer(arg0);
                LuaInterface.ToLua.PushObject(L, obj);
                return 1;
            }
            else
            {
                // Two or more arguments match neither constructor, so a Lua error is raised that
                // names ByteBuffer.New in its message.
                return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: ByteBuffer.New");
            }
        }
        catch (System.Exception e)
        {
            // Converting the exception into a Lua error keeps a .NET exception from unwinding
            // through the native Lua call frames. The same catch ends every callback below.
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int toBytes(System.IntPtr L)
    {
        try
        {
            // Colon calls such as buf:toBytes() put the buffer itself at index 1, so a count of 1
            // means self with no further arguments.
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            // CheckObject checks that slot 1 holds a ByteBuffer before the cast, so a wrong
            // receiver becomes a Lua error rather than a bad cast.
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            byte[] o = obj.toBytes();
            // ToLua.Push is resolved to its byte[] overload here; that overload decides how the
            // array appears on the Lua side.
            LuaInterface.ToLua.Push(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeBool(System.IntPtr L)
    {
        try
        {
            // Two slots are required: self at index 1 and the value to write at index 2, as in
            // buf:writeBool(true).
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // luaL_checkboolean reads slot 2 as a Lua boolean for ByteBuffer.writeBool.
            bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
            obj.writeBool(arg0);
            // Writers push nothing, so they return 0 and the Lua call yields no values.
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeByte(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // luaL_checknumber returns a double and the explicit cast truncates toward zero, so
            // 7.9 becomes 7. The same number-then-cast step feeds the integer writers below.
            byte arg0 = (byte)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeByte(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeSByte(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Same conversion as writeByte but into sbyte, so a negative Lua number such as -5
            // arrives as -5.
            sbyte arg0 = (sbyte)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeSByte(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeShort(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Cast to short before writing. As with the other integer writers, a value like 300.6
            // becomes 300.
            short arg0 = (short)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeShort(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeUShort(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Cast to ushort before writing, so 65535 passes through unchanged.
            ushort arg0 = (ushort)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeUShort(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeInt(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Cast to int before writing. A Lua value of -2.5 becomes -2, because truncation goes
            // toward zero.
            int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeInt(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeUInt(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Cast to uint, which covers 0 to 4294967295. The double from Lua holds every value in
            // that range exactly.
            uint arg0 = (uint)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeUInt(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeLong(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Unlike the other integer writers, the Lua number is passed on as a double with no
            // integer cast, and ByteBuffer.writeLong receives it in that form.
            double arg0 = (double)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeLong(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeULong(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Like writeLong, the double goes to ByteBuffer.writeULong without an integer cast.
            double arg0 = (double)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeULong(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeFloat(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Casting the Lua double to float keeps about seven significant digits, so 0.1 is
            // written as the nearest float, 0.100000001490116.
            float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeFloat(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeDouble(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Lua numbers are already doubles, so this cast loses nothing.
            double arg0 = (double)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            obj.writeDouble(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeBytes(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // The second argument goes through the same CheckByteBuffer conversion used by the
            // one-argument constructor.
            byte[] arg0 = LuaInterface.ToLua.CheckByteBuffer(L, 2);
            obj.writeBytes(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeLength(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
            // Unlike the other writers, writeLength returns an int. It is pushed back, so
            // buf:writeLength(n) yields one value in Lua.
            int o = obj.writeLength(arg0);
            LuaInterface.LuaDLL.lua_pushinteger(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int writeString(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 2);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // CheckString reads slot 2 as the C# string handed to ByteBuffer.writeString.
            string arg0 = LuaInterface.ToLua.CheckString(L, 2);
            obj.writeString(arg0);
            return 0;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readBool(System.IntPtr L)
    {
        try
        {
            // Readers take only self, so a count of 1 is required. Each call yields one value
            // pushed from the ByteBuffer method's result.
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            bool o = obj.readBool();
            LuaInterface.LuaDLL.lua_pushboolean(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readByte(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            byte o = obj.readByte();
            // lua_pushnumber pushes a Lua number. Every byte value from 0 to 255 fits exactly.
            LuaInterface.LuaDLL.lua_pushnumber(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readSByte(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            sbyte o = obj.readSByte();
            // Negative values stay negative through lua_pushnumber, so a read of -128 reaches Lua
            // as -128.
            LuaInterface.LuaDLL.lua_pushnumber(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readShort(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            short o = obj.readShort();
            LuaInterface.LuaDLL.lua_pushnumber(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readUShort(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            ushort o = obj.readUShort();
            LuaInterface.LuaDLL.lua_pushnumber(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readInt(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            int o = obj.readInt();
            // readInt, readLength and get_length push with lua_pushinteger, while the other
            // integer readers use lua_pushnumber.
            LuaInterface.LuaDLL.lua_pushinteger(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readUInt(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            uint o = obj.readUInt();
            // uint goes through lua_pushnumber, whose double can represent every uint exactly,
            // including 4294967295.
            LuaInterface.LuaDLL.lua_pushnumber(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readLong(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // The value reaches Lua as a double. A double holds integers exactly only up to 2^53 =
            // 9007199254740992, so larger magnitudes arrive rounded.
            double o = obj.readLong();
            LuaInterface.LuaDLL.lua_pushnumber(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readULong(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // Same double path as readLong, with the same 2^53 limit on exact integers.
            double o = obj.readULong();
            LuaInterface.LuaDLL.lua_pushnumber(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readFloat(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            float o = obj.readFloat();
            // Widening the float to a double for lua_pushnumber is exact, so the pushed value
            // equals the float that was read.
            LuaInterface.LuaDLL.lua_pushnumber(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readDouble(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            double o = obj.readDouble();
            LuaInterface.LuaDLL.lua_pushnumber(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readLength(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // The int from readLength is pushed as a Lua integer, matching the int that
            // writeLength takes and returns.
            int o = obj.readLength();
            LuaInterface.LuaDLL.lua_pushinteger(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int readString(System.IntPtr L)
    {
        try
        {
            LuaInterface.ToLua.CheckArgsCount(L, 1);
            ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject<ByteBuffer>(L, 1);
            // lua_pushstring copies the C# string onto the Lua stack as a Lua string.
            string o = obj.readString();
            LuaInterface.LuaDLL.lua_pushstring(L, o);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e);
        }
    }

    /// <summary>
    /// Getter for the read-only length field. Lua reads buf.length without parentheses, and the
    /// buffer arrives at slot 1.
    /// </summary>
    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
    static int get_length(System.IntPtr L)
    {
        // obj is declared before the try so the catch can pass whatever was fetched, possibly
        // null, to toluaL_exception along with the message.
        object obj = null;

        try
        {
            // ToObject fetches slot 1 without the type check that CheckObject performs. A
            // non-ByteBuffer value makes the cast throw, and a null fetch makes reading length
            // throw; both are caught below.
            obj = LuaInterface.ToLua.ToObject(L, 1);
            ByteBuffer o = (ByteBuffer)obj;
            int ret = o.length;
            LuaInterface.LuaDLL.lua_pushinteger(L, ret);
            return 1;
        }
        catch (System.Exception e)
        {
            return LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index length on a nil value");
        }
    }

}
