-- The script the Lua host starts: LuaManager.start runs this file, calls start once, then update
-- every frame.
frames = 0

function start()
    print("luaMain start")
end

function update()
    frames = frames + 1
end
