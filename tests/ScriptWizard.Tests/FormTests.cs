using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using script_wizard;
using Xunit;

// Windows Forms under Mono runs on one thread: the test classes must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScriptWizard.Tests
{
	/// <summary>
	/// Drives the real Form1 as a click does: its private handlers are called by name, and the
	/// modal dialogs they open are answered by a timer that clicks their buttons.
	/// </summary>
	public abstract class FormDriver : IDisposable
	{
		protected readonly Form1 form = new Form1();
		protected static readonly string D = ((char)0x255).ToString();
		protected readonly List<string> shown = new List<string>();

		static FormDriver()
		{
			// The test host runs from the SDK's folder, so the program's own fallback beside its
			// executable is not the build output. A per-user folder path that ends in a separator
			// is used as it is: point it at the shadow folder that the build copies here.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shadow") + Path.DirectorySeparatorChar);
		}

		protected FormDriver()
		{
			Call("Form1_Load");
		}

		public void Dispose()
		{
			form.Dispose();
		}

		protected T Get<T>(string name)
		{
			return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		protected void Call(string handler)
		{
			typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, null });
		}

		/// <summary>Calls the handler while a timer clicks the named buttons of the dialogs it opens, in turn, and closes any other.</summary>
		protected void CallAnswering(string handler, params string[] buttons)
		{
			Queue<string> todo = new Queue<string>(buttons);
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms)
				{
					Button button = todo.Count > 0 && dialog != form ? FindButton(dialog, todo.Peek()) : null;
					if (button != null)
					{
						shown.Add(string.Join("|", dialog.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(f => f.GetValue(dialog) as string)));
						todo.Dequeue();
						button.PerformClick();
						break;
					}
					// A dialog that no listed button answers is closed, so the test fails instead of waiting.
					if (todo.Count == 0 && dialog.Modal)
					{
						dialog.Close();
						break;
					}
				}
			};
			timer.Start();
			try
			{
				Call(handler);
			}
			finally
			{
				timer.Dispose();
			}
			Assert.Empty(todo);
		}

		static Button FindButton(Control parent, string text)
		{
			foreach (Control c in parent.Controls)
			{
				Button found = c is Button && c.Text.Replace("&", "") == text ? (Button)c : FindButton(c, text);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Fills the Add/Delete tab with a field, its indicators and data; a null condition field leaves Use conditional off.</summary>
		protected void AddDelete(string handler, string field, string data, string conField = null, int kind = 0, string arg = null)
		{
			Get<CheckBox>("ck_add_cond").Checked = conField != null;
			Get<ComboBox>("cmd_add_field").Text = field;
			Get<TextBox>("txt_add_ind").Text = data.Substring(0, 2);
			Get<TextBox>("txt_add_data").Text = data.Substring(2);
			if (conField != null)
			{
				Get<ComboBox>("cmd_add_field_con").Text = conField;
				Get<ListBox>("lst_add_cond").SelectedIndex = kind;
				Get<TextBox>("txt_add_arg").Text = arg;
			}
			Call(handler);
		}

		/// <summary>Fills the Modify tab and clicks Apply; a null condition field leaves Use conditional off.</summary>
		protected void Apply(string field, string find, string replace, bool addSubfield, string conField = null, int kind = 0, string arg = null)
		{
			Get<CheckBox>("ck_mod_cond").Checked = conField != null;
			Get<ComboBox>("cmd_mod_field").Text = field.Substring(0, 3);
			Get<TextBox>("txt_mod_subfield").Text = field.Substring(3);
			Get<TextBox>("txt_mod_find").Text = find;
			Get<TextBox>("txt_mod_replace").Text = replace;
			Get<CheckBox>("ck_mod_subfield").Checked = addSubfield;
			if (conField != null)
			{
				Get<ComboBox>("cmd_mod_field_con").Text = conField;
				Get<ListBox>("lst_mod_cond").SelectedIndex = kind;
				Get<TextBox>("txt_mod_arg").Text = arg;
			}
			Call("lnk_apply_LinkClicked");
		}

		/// <summary>Saves through the Save dialog under a new temporary name and returns that name.</summary>
		protected string Save(string extension)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
			Get<SaveFileDialog>("SD").FileName = path;
			CallAnswering("cmdsave_Click", "Save", "OK");
			Assert.Contains("Script file has been generated successfully.", shown.Last());
			return path;
		}

		/// <summary>Runs a saved Perl script on the records (lines ending in \n) and returns its output with \n line ends.</summary>
		protected static string RunPerl(string script, string records)
		{
			File.WriteAllText(script + ".mrk", records);
			ProcessStartInfo start = new ProcessStartInfo("perl", "\"" + script + "\" \"" + script + ".mrk\" \"" + script + ".out\"");
			start.UseShellExecute = false;
			start.RedirectStandardError = true;
			Process perl = Process.Start(start);
			string errors = perl.StandardError.ReadToEnd();
			perl.WaitForExit();
			Assert.True(perl.ExitCode == 0, errors);
			string output = File.ReadAllText(script + ".out");
			Assert.DoesNotMatch("[\r\n]", output.Replace("\r\n", ""));
			return output.Replace("\r\n", "\n");
		}
	}

	public class FormTests : FormDriver
	{
		[Fact]
		public void StartShowsTabsPicturesAndFieldLists()
		{
			Assert.Equal("Script Wizard", form.Text);
			string tabs = "";
			foreach (TabPage page in Get<TabControl>("tabControl1").TabPages)
				tabs += page.Text + ";";
			Assert.Equal("Add/Delete;Modify;Additional Options;", tabs);
			ToolTip tip = Get<ToolTip>("tTip");
			Assert.Equal("Edit Script File", tip.GetToolTip(Get<PictureBox>("cmd_Open")));
			Assert.Equal("Save Script File", tip.GetToolTip(Get<PictureBox>("cmdsave")));
			Assert.Equal("Close Window", tip.GetToolTip(Get<PictureBox>("cmdClose")));
			Assert.NotNull(Get<PictureBox>("cmdClose").Image);
			foreach (string name in new[] { "cmd_add_field", "cmd_mod_field", "cmd_add_field_con", "cmd_mod_field_con" })
			{
				ComboBox fields = Get<ComboBox>(name);
				Assert.Equal(1000, fields.Items.Count);
				Assert.Equal("LDR 001 999", fields.Items[0] + " " + fields.Items[1] + " " + fields.Items[999]);
			}
			Assert.Equal("HAS", Get<ListBox>("lst_add_cond").SelectedItem);
			Assert.Equal("HAS", Get<ListBox>("lst_mod_cond").SelectedItem);
		}

		[Fact]
		public void UseConditionalEnablesTheConditionInputs()
		{
			foreach (string[] tab in new[] { new[] { "ck_add_cond", "txt_add_arg" }, new[] { "ck_mod_cond", "txt_mod_arg" } })
			{
				Get<CheckBox>(tab[0]).Checked = true;
				Assert.True(Get<Control>(tab[1]).Enabled);
				Get<CheckBox>(tab[0]).Checked = false;
				Assert.False(Get<Control>(tab[1]).Enabled);
			}
		}

		[Fact]
		public void AddAndDeleteFieldAppendEntriesAndAddClearsTheInputs()
		{
			AddDelete("lnk_add_LinkClicked", "500", "\\\\$aNote");
			Assert.Equal("", Get<ComboBox>("cmd_add_field").Text + Get<TextBox>("txt_add_ind").Text + Get<TextBox>("txt_add_data").Text);
			AddDelete("lnk_add_LinkClicked", "590", "\\\\$aLocal", "245", 1, "^=245.*Perl");
			AddDelete("lnk_delete_LinkClicked", "650", "\\\\$aOld");
			AddDelete("lnk_delete_LinkClicked", "856", "\\\\", "856", 0, "old.example");
			Assert.Equal(new object[] {
				"ADD" + D + D + "=500  \\\\$aNote",
				"ADD" + D + "=245\t1\t^=245.*Perl" + D + "=590  \\\\$aLocal",
				"DEL" + D + D + "=650  \\\\$aOld",
				"DEL" + D + "=856\t0\told.example" + D + "=856  \\\\" },
				Get<ListBox>("lst_add_param").Items.Cast<object>().ToArray());
		}

		[Fact]
		public void ApplyAppendsModifyEntries()
		{
			Apply("260b", "Pub", "Press", false);
			Apply("245a", "old", "new", true, "650", 1, "Perl$");
			Assert.Equal(new object[] {
				"MOD" + D + D + "=260b\tPub\tPress" + D + "False",
				"MOD" + D + "650\t1\tPerl$" + D + "=245a\told\tnew" + D + "True" },
				Get<ListBox>("lst_mod_param").Items.Cast<object>().ToArray());
		}

		[Fact]
		public void DeleteItemRemovesTheSelectedEntryOfTheFocusedList()
		{
			ListBox add = Get<ListBox>("lst_add_param");
			ListBox mod = Get<ListBox>("lst_mod_param");
			add.Items.AddRange(new object[] { "a", "b" });
			mod.Items.AddRange(new object[] { "c", "d" });
			form.Show();
			add.SelectedIndex = 0;
			mod.SelectedIndex = 1;
			CallAnswering("mnu_add_del_Click", "OK");
			Assert.Contains("Select an item from the parameter list to edit.", shown[0]);
			Assert.Equal(4, add.Items.Count + mod.Items.Count);
			add.Focus();
			Call("mnu_add_del_Click");
			Assert.Equal("b", add.Items[0]);
			Get<TabControl>("tabControl1").SelectedIndex = 1;
			mod.Focus();
			Call("mnu_add_del_Click");
			Assert.Equal(new object[] { "c" }, mod.Items.Cast<object>().ToArray());
			Assert.Single(add.Items);
		}

		[Fact]
		public void CloseClosesTheWindow()
		{
			form.Show();
			Call("cmdClose_Click");
			Assert.True(form.IsDisposed);
		}
	}
}
