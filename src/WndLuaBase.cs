/*
 * A GLuaTable subclass whose constructor and Init(name) add nothing to the base.
 */
using XiaWorld;
using XLua;
using UnityEngine;
using XiaWorld.UI.InGame;

public class WndLuaBase : GLuaTable
{
    public WndLuaBase() : base()
    {

    }


    public void Init(string name)
    {

    }
}
