/*
 * Hosts a Lua interpreter and exposes a few engine commands to it: file execution, tweening, line
 * drawing, level loading, no-clip and gravity toggles. HandleLuaCommand runs a string through Lua
 * and records it as the last command. Registered functions then reach into ScreenManager,
 * ScriptingManager and the engine's managers. The interpreter is static, so the most recently
 * constructed LuaManager owns the one that ffile also uses.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GlasshouseEngine.GameScreens;
using LuaInterface;
using Microsoft.Xna.Framework;

namespace GlasshouseEngine.Managers
{
    class LuaManager
    {
        private static Lua lua;

        private string lastCommand;
        private static bool noClipping = false;
        private static bool noGrav = false;

        public LuaManager(Game game)
        {
            lua = new Lua();
            // Each function is looked up by name on this type and bound to this instance.
            lua.RegisterFunction("ffile", this, GetType().GetMethod("ffile"));
            lua.RegisterFunction("tween", this, GetType().GetMethod("tween"));
            lua.RegisterFunction("lines", this, GetType().GetMethod("lines"));
            lua.RegisterFunction("level", this, GetType().GetMethod("level"));
            lua.RegisterFunction("noclip", this, GetType().GetMethod("noclip"));
            lua.RegisterFunction("nograv", this, GetType().GetMethod("nograv"));
        }

        public string LastCommand
        {
            get
            {
                return lastCommand;
            }
            set
            {
                lastCommand = value;
            }
        }

        public void HandleLuaCommand(string command)
        {
            // Runs before the command is recorded, so a command that throws does not become
            // LastCommand.
            lua.DoString(command);
            LastCommand = command;
        }

        public static void lines(bool state)
        {
            GlasshouseEngine.LineManager.Enabled = state;
        }

        /// <summary>
        /// Loads a level by path, using the name as title and a zero orientation, on every
        /// GameplayScreen found; unlike noclip, it does not stop at the first.
        /// </summary>
        public void level(string levelName)
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is GameplayScreen)
                {
                    GameplayScreen gScreen = (GameplayScreen)screen;
                    GlasshouseShared.GlasshouseLevelManifestItem lvl = new GlasshouseShared.GlasshouseLevelManifestItem();
                    lvl.Path = levelName;
                    lvl.Title = levelName;
                    lvl.Orientation = new Vector3(0.0f, 0.0f, 0.0f);

                    gScreen.GGame.LoadLevel(lvl);
                }
            }
            
        }

        /// <summary>
        /// endValue must hold three space-separated floats; for example, "1 2.5 0" becomes (1, 2.5,
        /// 0). Fewer parts throw, and objectName must be a key in ScriptedItemList.
        /// </summary>
        public static void tween(string objectName, int duration, int delay, string targetProperty, string endValue)
        {
            TweenPairs tween = new TweenPairs();
            char space = Convert.ToChar(" ");
            float x = float.Parse(endValue.Split(space)[0]);
            float y = float.Parse(endValue.Split(space)[1]);
            Vector3 val = new Vector3(x, y, float.Parse(endValue.Split(space)[2]));
            tween.Add(targetProperty, val);
            GlasshouseEngine.TweenManager.Add(ScriptingManager.ScriptedItemList[objectName], tween, TweenManager.linear, duration, delay);
        }

        public static void ffile(string filename)
        {
            // The filename is appended to the C:/ root, so it is read relative to that drive.
            StreamReader objReader = System.IO.File.OpenText(@"C:/" + filename);
            String sLine = "";
            String alltext = "";
            // Lines are joined with newlines until ReadLine returns null; that final null adds one
            // trailing newline before the text runs as Lua.
            while (sLine != null)
            {
                sLine = objReader.ReadLine();
                alltext += sLine + Environment.NewLine;
            }
            objReader.Close();
            lua.DoString(alltext);
            
        }

        /// <summary>
        /// Toggles the stored flag and applies it to the first GameplayScreen found only.
        /// </summary>
        public static void noclip()
        {
            noClipping = !noClipping;

            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is GameplayScreen)
                {
                    GameplayScreen gScreen = (GameplayScreen)screen;
                    gScreen.GGame.Player.NoClipping = noClipping;
                    break;
                }
            }


        }

        public static void nograv()
        {
            noGrav = !noGrav;
        }
    }
}
