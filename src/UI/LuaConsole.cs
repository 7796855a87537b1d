/*
 * Runs a separate Windows Forms window, owned by the game window, where typed lines are passed to
 * a LuaManager and echoed in a history box. The form is created hidden and disabled. ToggleConsole
 * shows or hides it and moves input between the console and the game. Enter runs a line, Up
 * recalls the manager's last command, and typing exit closes the console.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using GlasshouseEngine.Managers;

namespace GlasshouseEngine.UI
{
    public class LuaConsole
    {
        private Form _consoleForm;
        private LuaManager _luaManager;
        private TextBox _textOutput;

        public LuaConsole(Game game)
        {
            Form gameForm = (Form)System.Windows.Forms.Form.FromHandle(game.Window.Handle);

            _consoleForm = new Form();
            _consoleForm.Show(gameForm);
            _consoleForm.Width = 600;
            _consoleForm.Height = 300;
            _consoleForm.Text = "Glasshouse Console";
            _consoleForm.Enabled = false;
            _consoleForm.Visible = false;

            // the command line
            TextBox textInput = new TextBox();
            textInput.Width = 600;
            _consoleForm.Controls.Add(textInput);
            // On the 300-high form this puts the command line at 240, below the 200-high history
            // box at the top.
            textInput.Top = _consoleForm.Height - 60;

            // the command history
            _textOutput = new TextBox();
            _textOutput.Width = 600;
            _textOutput.Multiline = true;
            _textOutput.Height = 200;
            _consoleForm.Controls.Add(_textOutput);
            
            _luaManager = new LuaManager(game);

            textInput.KeyUp += new KeyEventHandler(HandleConsoleInput);
        }

        private void HandleConsoleInput(object sender, KeyEventArgs e)
        {
            // Keys here is the Windows Forms enum, since the XNA input namespace is not imported.
            if (e.KeyCode == Keys.Return)
            {
                TextBox input = (TextBox)sender;

                if (input.Text == "exit")
                {
                    input.Text = "";
                    ToggleConsole();
                    return;
                }

                try
                {
                    // Only a successful command is added to the history and cleared from the
                    // input. On an exception the text stays in place so it can be edited.
                    _luaManager.HandleLuaCommand(input.Text);
                    _textOutput.Text = _textOutput.Text + Environment.NewLine + input.Text;
                    input.Text = "";
                }
                catch (Exception)
                {
                    _textOutput.Text = _textOutput.Text + Environment.NewLine + "error please try again";
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                TextBox input = (TextBox)sender;
                input.Text = _luaManager.LastCommand;
            }
        }

        

        public void ToggleConsole()
        {
            _consoleForm.Enabled = !_consoleForm.Enabled;
            _consoleForm.Visible = !_consoleForm.Visible;

            // While the console is open the game's input manager is disabled and the mouse is
            // enabled; closing the console reverses both.
            GlasshouseEngine.Input.EnableMouse(_consoleForm.Enabled);
            GlasshouseEngine.Input.Enabled = !_consoleForm.Enabled;
        }
    }
}
