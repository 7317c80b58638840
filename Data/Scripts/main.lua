-- The game's Lua entry, required by LuaMgr as 'Scripts/main.lua'. It defines the GameMain table
-- whose callbacks LuaMgr takes (Init, Step, Render, Save, Load, AfterLoad, HotKey, Destroy), the
-- modules the C# asks GameMain:GetMod for, and the GameUlt functions the C# snippets call.
-- A module is a table; GameMain calls its OnInit, OnStep, OnRender, OnSave, OnLoad, OnAfterLoad,
-- OnHotKey and OnLeave where it defines them.

GameMain = { Mods = {}, ModOrder = {} }

-- The module of that name, made empty on first use, so scripts can add to it in any order.
function GameMain:GetMod(name)
	local mod = self.Mods[name]
	if mod == nil then
		mod = { Name = name }
		self.Mods[name] = mod
		table.insert(self.ModOrder, name)
	end
	return mod
end

local function each_mod(fname, ...)
	for _, name in ipairs(GameMain.ModOrder) do
		local mod = GameMain.Mods[name]
		local f = mod[fname]
		if f ~= nil then
			f(mod, ...)
		end
	end
end

function GameMain.Init()
	each_mod("OnInit")
end

function GameMain.Step(dt)
	each_mod("OnStep", dt)
end

function GameMain.Render(dt)
	each_mod("OnRender", dt)
end

function GameMain.AfterLoad()
	each_mod("OnAfterLoad")
end

function GameMain.HotKey(key, state)
	each_mod("OnHotKey", key, state)
end

function GameMain.Destroy()
	each_mod("OnLeave")
end

-- Plain values (strings, numbers, booleans and tables of them) written as Lua source.
local function serialize(v)
	local t = type(v)
	if t == "string" then
		return string.format("%q", v)
	elseif t == "number" or t == "boolean" then
		return tostring(v)
	elseif t == "table" then
		local parts = {}
		for k, x in pairs(v) do
			local kt, xt = type(k), type(x)
			if (kt == "string" or kt == "number" or kt == "boolean")
				and (xt == "string" or xt == "number" or xt == "boolean" or xt == "table") then
				table.insert(parts, "[" .. serialize(k) .. "]=" .. serialize(x))
			end
		end
		return "{" .. table.concat(parts, ",") .. "}"
	end
	return "nil"
end

-- The save text: what each module's OnSave returns, by module name.
function GameMain.Save()
	local data = {}
	for _, name in ipairs(GameMain.ModOrder) do
		local mod = GameMain.Mods[name]
		if mod.OnSave ~= nil then
			data[name] = mod:OnSave()
		end
	end
	return serialize(data)
end

function GameMain.Load(txt)
	local data = {}
	if txt ~= nil and txt ~= "" then
		local chunk = load("return " .. txt, "ModSave", "t", {})
		if chunk ~= nil then
			data = chunk() or {}
		end
	end
	for _, name in ipairs(GameMain.ModOrder) do
		local mod = GameMain.Mods[name]
		if mod.OnLoad ~= nil then
			mod:OnLoad(data[name])
		end
	end
end

-- Class registries: scripts define a class with CreateClass(name) and fill in its functions; the
-- C# asks NewClass(name) for an instance whose missing fields fall back to the class.
local function class_module(modname)
	local mod = GameMain:GetMod(modname)
	mod.Classes = {}
	function mod:CreateClass(name)
		local class = self.Classes[name]
		if class == nil then
			class = { ClassName = name }
			self.Classes[name] = class
		end
		return class
	end
	function mod:NewClass(name)
		return setmetatable({}, { __index = self:CreateClass(name) })
	end
	return mod
end

-- Windows built by Lua (Wnd_Simple): the instance gets "window" set by the C#.
class_module("SimpleWindow")

-- Modifier scripts (ModifierHelper): Enter, Step, Leave, UpdateStack, GetSaveData, LoadData.
class_module("_ModifierScript")

-- Thing classes (ThingClassBase): the instance gets "it" set to the thing.
class_module("_ThingScript")

-- Skill actions (SkillActionHelper): a new instance for each cast.
local SkillAction = class_module("_SkillAction")
function SkillAction:NewSkillClass(name)
	return self:NewClass(name)
end

-- Skill scripts (SkillHelper): the shared class itself unless a new instance is asked for.
local SkillScript = class_module("_SkillScript")
function SkillScript:GetSkill(name, new)
	if new then
		return self:NewClass(name)
	end
	return self:CreateClass(name)
end

-- The Lua map modes (UILogicMode_Lua): one table serves every mode, each call naming its mode;
-- scripts add a mode with AddMode(name, mode) and its EnterMode, LeaveMode, Apply and CheckThing.
local LogicMode = GameMain:GetMod("_LogicMode")
LogicMode.Modes = {}
function LogicMode:AddMode(name, mode)
	self.Modes[name] = mode
	return mode
end
function LogicMode:SetUserData(uimode, map)
	self.UIMode = uimode
	self.Map = map
end
function LogicMode:EnterMode(name, objs)
	local mode = self.Modes[name]
	if mode ~= nil and mode.EnterMode ~= nil then
		mode:EnterMode(self.UIMode, self.Map, objs)
	end
end
function LogicMode:LeaveMode(name)
	local mode = self.Modes[name]
	if mode ~= nil and mode.LeaveMode ~= nil then
		mode:LeaveMode(self.UIMode)
	end
end
function LogicMode:Apply(name, key)
	local mode = self.Modes[name]
	if mode ~= nil and mode.Apply ~= nil then
		mode:Apply(self.UIMode, key)
	end
end
function LogicMode:CheckThing(name, key)
	local mode = self.Modes[name]
	if mode ~= nil and mode.CheckThing ~= nil then
		return mode:CheckThing(self.UIMode, key) == true
	end
	return true
end

-- Scripts run after a wait of game time (seconds of Step), kept across save and load.
local TimeScript = GameMain:GetMod("_TimeScript")
TimeScript.Waits = {}
function TimeScript:AddWaitScript(wait, script)
	table.insert(self.Waits, { t = wait, s = script })
end
function TimeScript:OnStep(dt)
	local due = {}
	for i = #self.Waits, 1, -1 do
		local w = self.Waits[i]
		w.t = w.t - dt
		if w.t <= 0 then
			table.remove(self.Waits, i)
			table.insert(due, 1, w.s)
		end
	end
	for _, s in ipairs(due) do
		local chunk, err = load(s, "WaitScript")
		if chunk == nil then
			error(err)
		end
		chunk()
	end
end
function TimeScript:OnSave()
	return self.Waits
end
function TimeScript:OnLoad(data)
	self.Waits = data or {}
end

-- Boss warnings: which boss comes on which day, kept across save and load.
local BossWarning = GameMain:GetMod("_BossWarning")
BossWarning.Warnings = {}
function BossWarning:AddBossWarning(name, day)
	self.Warnings[name] = day
end
function BossWarning:OnSave()
	return self.Warnings
end
function BossWarning:OnLoad(data)
	self.Warnings = data or {}
end

-- Helpers the C# snippets call.
GameUlt = {}

-- Preludes seen, by story: HasPrelude answers whether AddPrelude recorded it.
local Prelude = GameMain:GetMod("_Prelude")
Prelude.Seen = {}
function Prelude:OnSave()
	return self.Seen
end
function Prelude:OnLoad(data)
	self.Seen = data or {}
end

function GameUlt.AddPrelude(story, prelude)
	Prelude.Seen[story] = Prelude.Seen[story] or {}
	Prelude.Seen[story][prelude] = true
end

function GameUlt.HasPrelude(story, prelude)
	local seen = Prelude.Seen[story]
	return seen ~= nil and seen[prelude] == true
end

-- Seconds that a plant keeps its YunYang boost: 600 for each of 3 + plus // 2.
function GameUlt.GetYunYangDuration(name, plus)
	return (3 + plus // 2) * 600
end

-- Following (the 跟随 button on a person of ours, "me"): the Lua map mode FollowTarget waits for a
-- click on another person of ours, whom that person then follows.
local FollowTarget = LogicMode:AddMode("FollowTarget", {})
function FollowTarget:EnterMode(uimode, map, objs)
	self.Map = map
	uimode:SetKeyCondition("Npc")
	uimode:OpenThingCheck()
	uimode:SetHeadMsg("请选择跟随的对象", 0)
end
function FollowTarget:CheckThing(uimode, key)
	local npc = self.Map.Things:GetThingAtGrid(key, 1)
	return npc.IsPlayerThing and npc ~= self.Follower
end
function FollowTarget:Apply(uimode, key)
	self.Follower:SetFollow(self.Map.Things:GetThingAtGrid(key, 1))
end

function GameUlt.SelectFollowTarget()
	FollowTarget.Follower = me.npcObj
	world:EnterUILuaMode("FollowTarget")
end

-- The lair's monster (modifier MakeMapYaoShou): the ids of the lair's boxes it watches.
local MakeMapYaoShou = GameMain:GetMod("_ModifierScript"):CreateClass("MakeMapYaoShou")
function MakeMapYaoShou:ListenRemove(ids)
	self.Boxes = ids
end
function MakeMapYaoShou:GetSaveData()
	return table.concat(self.Boxes or {}, ",")
end
function MakeMapYaoShou:LoadData(modifier, npc, txt)
	self.Boxes = {}
	for id in string.gmatch(txt or "", "%d+") do
		table.insert(self.Boxes, tonumber(id))
	end
end
