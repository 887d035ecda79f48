/*
 * Fills Form1 through the FormDriver helpers, saves a script through its Save dialog, then checks
 * either the text of a saved VBScript or the output of a saved Perl script run over MARC text
 * records. xUnit builds a new instance, and so a new loaded form, for every test, so entries never
 * carry over between tests. The Perl tests need perl on the path, and the template test reads the
 * templates from the configs folder under the form's user data path.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace ScriptWizard.Tests
{
	public class ScriptTests : FormDriver
	{
		/// <summary>
		/// Checkbox names on the Additional Options tab; several tests turn all of them on.
		/// </summary>
		static readonly string[] Options = { "ck_III_001", "ck_III_punc", "ck_III_949", "ck_III_9xx", "ck_III_sort" };

		/// <summary>
		/// One plain add, one conditional delete and one conditional modify with Add subfield set,
		/// plus every option, so a save writes each kind of setting.
		/// </summary>
		void FillBothTabsAndOptions()
		{
			AddDelete("lnk_add_LinkClicked", "500", "\\\\$aNote");
			AddDelete("lnk_delete_LinkClicked", "856", "\\\\", "856", 0, "old.example");
			Apply("245a", "old", "new", true, "650", 1, "Perl$");
			foreach (string option in Options)
				Get<CheckBox>(option).Checked = true;
		}

		[Theory]
		[InlineData(".vbs", "vbscript_template.vbs", "'")]
		[InlineData(".pl", "perl_template.pl", "#")]
		public void SaveFillsTheTemplateAndWritesTheSettingsAsComments(string extension, string template, string comment)
		{
			FillBothTabsAndOptions();
			string script = File.ReadAllText(Save(extension));
			int at = 0;
			// Splitting the template on its <#...#> placeholders leaves its fixed text, so
			// "A<#x#>B" gives "A" and "B". Each piece must be found at or after the previous one,
			// so the fixed text survives in template order.
			foreach (string part in Regex.Split(File.ReadAllText(form.UserDataPath() + "configs/" + template), "<#[^#]+#>"))
			{
				at = script.IndexOf(part, at, StringComparison.Ordinal);
				Assert.True(at > -1, part);
			}
			Assert.DoesNotContain("<#", script);
			// Trimming \r lets the same line checks serve the \r\n of VBScript and the \n of Perl.
			string[] lines = script.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
			// Each list entry is written verbatim after an ADD: or MOD: prefix;
			// OpenRestoresTheSavedSettings reads these lines back.
			foreach (object entry in Get<ListBox>("lst_add_param").Items)
				Assert.Contains(comment + "ADD:" + entry, lines);
			Assert.Contains(comment + "MOD:" + Get<ListBox>("lst_mod_param").Items[0], lines);
			foreach (string setting in new[] { "III", "PUNCT", "949", "9xx", "SORT" })
				Assert.Contains(comment + setting + ":true", lines);
		}

		[Fact]
		public void SavedPerlScriptAddsAndDeletesFields()
		{
			// The apostrophe checks that field data is quoted safely in the Perl source.
			AddDelete("lnk_add_LinkClicked", "600", "10$aO'Brien, John.");
			AddDelete("lnk_delete_LinkClicked", "650", "\\0$aTopic");
			// Only the 650 whose data matches is dropped; $aKept stays. The 600 lands at each
			// record's end, and the output ends every record, the last included, with a blank
			// line.
			string output = RunPerl(Save(".pl"),
				"=LDR  00000nam  2200000 a 4500\n=245  10$aFirst\n=650  \\0$aTopic\n=650  \\0$aKept\n\n" +
				"=LDR  00000nam  2200000 a 4500\n=245  10$aSecond\n");
			Assert.Equal(
				"=LDR  00000nam  2200000 a 4500\n=245  10$aFirst\n=650  \\0$aKept\n=600  10$aO'Brien, John.\n\n" +
				"=LDR  00000nam  2200000 a 4500\n=245  10$aSecond\n=600  10$aO'Brien, John.\n\n", output);
		}

		/// <summary>
		/// Kind 0 tests whether the field contains the argument, kind 1 matches it as a pattern. In
		/// the Perl run, "^=100.*smith" matches "Smith", and the blank-indicator delete still
		/// removes the \0 650.
		/// </summary>
		void AddAndDeletePlainlyAndUnderConditions()
		{
			AddDelete("lnk_add_LinkClicked", "500", "\\\\$aNote");
			AddDelete("lnk_delete_LinkClicked", "650", "  ");
			AddDelete("lnk_add_LinkClicked", "590", "\\\\$aHas \"quotes\"", "245", 0, "Perl");
			AddDelete("lnk_add_LinkClicked", "591", "\\\\$aRegex", "100", 1, "^=100.*smith");
			AddDelete("lnk_delete_LinkClicked", "856", "  ", "856", 0, "old.example");
			AddDelete("lnk_delete_LinkClicked", "520", "  ", "520", 1, "[Ss]poiler");
		}

		[Fact]
		public void SavedPerlScriptAddsAndDeletesUnderConditions()
		{
			AddAndDeletePlainlyAndUnderConditions();
			string output = RunPerl(Save(".pl"),
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aSmith, Ann.\n=245  10$aPerl$bguide.\n=520  \\\\$aSpoiler.\n=650  \\0$aTopic\n=856  40$uhttp://old.example/\n\n" +
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aJones, Bo.\n=245  10$aOther.\n=520  \\\\$aSummary.\n=856  40$uhttp://new.example/\n");
			// Record one loses 520, 650 and 856 and gains 500, 590 and 591. Record two fails every
			// condition, so only the plain 500 is added.
			Assert.Equal(
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aSmith, Ann.\n=245  10$aPerl$bguide.\n=500  \\\\$aNote\n=590  \\\\$aHas \"quotes\"\n=591  \\\\$aRegex\n\n" +
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aJones, Bo.\n=245  10$aOther.\n=520  \\\\$aSummary.\n=856  40$uhttp://new.example/\n=500  \\\\$aNote\n\n", output);
		}

		[Fact]
		public void SavedVBScriptTestsTheConditionsItSets()
		{
			AddAndDeletePlainlyAndUnderConditions();
			string script = File.ReadAllText(Save(".vbs"));
			// In VBScript string literals an inner quote is doubled, hence the ""quotes"".
			Assert.Contains("If Left(str_Data,4)=\"=856\" then\r\nif instr(str_Data, \"old.example\")<>0 then\r\nstr_Data = \"\"", script);
			Assert.Contains("If Left(str_Data, 4)=\"=520\" then", script);
			Assert.Contains("Marc_String = Marc_String & \"=590  \\\\$aHas \"\"quotes\"\"\" + vbcrlf", script);
			Assert.Contains("bool_matches = True\r\nExit For\r\nNext \r\n", script);
			Assert.DoesNotContain("bool_match=", script);
			// One such test for each of the two conditional adds.
			Assert.Equal(2, Regex.Matches(script, "if bool_matches=true then").Count);
		}

		void ApplyPlainlyAndUnderConditions()
		{
			// Find text is taken literally: the brackets and dots of "[s.n.]" are not a pattern.
			Apply("260b", "[s.n.]", "Smith's", false);
			// With Add subfield set, a 500 lacking "Draft" gets $a"Final" appended, as in the
			// third record.
			Apply("500a", "Draft", "\"Final\"", true, "245", 0, "Perl");
			Apply("300a", "pages", "leaves", false, "100", 1, "smith");
		}

		[Fact]
		public void SavedPerlScriptModifiesFieldsUnderConditions()
		{
			ApplyPlainlyAndUnderConditions();
			// Fields named by a conditional modify are held back and written at the record's end
			// in entry order, changed or not. So record two's untouched 500 and 300 move after its
			// 260.
			string output = RunPerl(Save(".pl"),
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aSmith, Ann.\n=245  10$aPerl guide.\n=260  \\\\$aBoston :$b[s.n.],\n=300  \\\\$a200 pages.\n=500  \\\\$aDraft copy.\n=500  \\\\$aSecond Draft.\n\n" +
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aJones, Bo.\n=245  10$aOther.\n=260  \\\\$aParis :$b[s.n.],\n=300  \\\\$a90 pages.\n=500  \\\\$aDraft copy.\n\n" +
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aSmith, Cy.\n=245  10$aPerl again.\n=500  \\\\$5DLC\n");
			Assert.Equal(
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aSmith, Ann.\n=245  10$aPerl guide.\n=260  \\\\$aBoston :$bSmith's,\n=500  \\\\$a\"Final\" copy.\n=500  \\\\$aSecond \"Final\".\n=300  \\\\$a200 leaves.\n\n" +
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aJones, Bo.\n=245  10$aOther.\n=260  \\\\$aParis :$bSmith's,\n=500  \\\\$aDraft copy.\n=300  \\\\$a90 pages.\n\n" +
				"=LDR  00000nam  2200000 a 4500\n=100  1\\$aSmith, Cy.\n=245  10$aPerl again.\n=500  \\\\$5DLC$a\"Final\"\n\n", output);
		}

		[Fact]
		public void SavedVBScriptKeepsTheOriginalFieldAndResetsItsFlags()
		{
			ApplyPlainlyAndUnderConditions();
			string script = File.ReadAllText(Save(".vbs"));
			// The VBScript keeps both the original and the modified text of a held field, then
			// writes one of them at the record's end.
			Assert.Contains("if left(str_Data, 4) = \"=300\" then", script);
			Assert.Contains("if bool_matches=true then\r\nbool_mod_2=true", script);
			Assert.Contains("Replace(tmp_array(x), \"Draft\",\"\"\"Final\"\"\")", script);
			Assert.DoesNotContain("bool_match=", script);
			foreach (string n in new[] { "1", "2" })
			{
				Assert.Contains(("if bool_mod_found=true then\r\nbool_mod_orig_1=bool_mod_orig_1 & str_Data & vbcrlf\r\nstr_Data = \"\"\r\n" +
					"bool_mod_string_1=bool_mod_string_1 & tmp_string & vbcrlf\r\nend if").Replace("_1", "_" + n), script);
				// Resetting the flag and both buffers after writing keeps one record's held fields
				// out of the next.
				Assert.Contains(("If bool_mod_1=true then\r\nMarc_String = Marc_String & bool_mod_string_1\r\nelse\r\n" +
					"Marc_String = Marc_String & bool_mod_orig_1\r\nend if\r\nbool_mod_1=false\r\nbool_mod_string_1=\"\"\r\nbool_mod_orig_1=\"\"").Replace("_1", "_" + n), script);
			}
			// The first entry's block must be followed directly by the template's 'Marked' line.
			Assert.Contains("bool_mod_orig_1=bool_mod_orig_1 & str_Data & vbcrlf\r\nstr_Data = \"\"\r\nbool_mod_string_1=bool_mod_string_1 & tmp_string & vbcrlf\r\nend if\r\n'Marked'", script);
		}

		[Fact]
		public void SavedPerlScriptAppliesTheAdditionalOptions()
		{
			foreach (string option in Options)
				Get<CheckBox>(option).Checked = true;
			// 001 gains "ocm" only when it lacks it. Trailing periods and spaces go from 246, 310,
			// 321, 440, 776 and 856. The 9xx fields are replaced by a 949 whose parts follow
			// source field order: 998 $b gives bn=, 998 $c 120315 gives ct=03-15-12, an empty $c
			// gives "  -  -  ", and 907 $a gives ov=. Sorting by tag keeps the two 500s in their
			// original order.
			string output = RunPerl(Save(".pl"),
				"=LDR  00000nas  2200000 a 4500\n=001  12345678\n=500  \\\\$aZeta note.\n=245  10$aSerial title.\n=500  \\\\$aAlpha note.\n" +
				"=246  1\\$aOther title.\n=310  \\\\$aMonthly.\n=321  \\\\$aWeekly. \n=907  \\\\$a.b12345678$bmain\n=998  \\\\$bmain$c120315\n=945  \\\\$aItem\n\n" +
				"=LDR  00000nas  2200000 a 4500\n=001  ocm87654321\n=245  10$aAnother.\n=440  \\0$aSeries.\n=776  08$tPrint.\n" +
				"=856  40$zLink.$uhttp://x.example/.\n=998  \\\\$c\n=907  \\\\$a.b87654321$bmulti\n");
			Assert.Equal(
				"=LDR  00000nas  2200000 a 4500\n=001  ocm12345678\n=245  10$aSerial title.\n=246  1\\$aOther title\n=310  \\\\$aMonthly\n=321  \\\\$aWeekly\n" +
				"=500  \\\\$aZeta note.\n=500  \\\\$aAlpha note.\n=949  \\\\$a*recs=b;bn=main;ov=.b12345678;ct=03-15-12;\n\n" +
				"=LDR  00000nas  2200000 a 4500\n=001  ocm87654321\n=245  10$aAnother.\n=440  \\0$aSeries\n=776  08$tPrint\n" +
				"=856  40$zLink.$uhttp://x.example/\n=949  \\\\$a*recs=b;ct=  -  -  ;ov=.b87654321;\n\n", output);
		}

		[Fact]
		public void SavedVBScriptClearsThe949AtTheRecordsEnd()
		{
			Get<CheckBox>("ck_III_949").Checked = true;
			string script = File.ReadAllText(Save(".vbs"));
			// Clearing str_949 after the write stops one record's 949 from leaking into the next.
			Assert.Contains("Marc_String = Marc_String & str_949 & vbcrlf \r\nend if\r\nstr_949 = \"\"\r\n", script);
			Assert.Contains("else\r\nstr_949 = str_949 & \"ov=.\" & tmp_string & \";\"\r\n", script);
			Assert.DoesNotContain("\"ov.\"", script);
		}

		[Theory]
		[InlineData(".vbs")]
		[InlineData(".pl")]
		public void OpenRestoresTheSavedSettings(string extension)
		{
			FillBothTabsAndOptions();
			string script = Save(extension);
			// A second instance gives a fresh form, so the restored lists can be compared with
			// this one's.
			using (ScriptTests reopened = new ScriptTests())
			{
				reopened.Get<OpenFileDialog>("OD").FileName = script;
				reopened.CallAnswering("cmd_Open_Click", "Open");
				// A cancelled Open must leave the restored settings as they are.
				reopened.CallAnswering("cmd_Open_Click", "Cancel");
				foreach (string list in new[] { "lst_add_param", "lst_mod_param" })
					Assert.Equal(Get<ListBox>(list).Items.Cast<object>(), reopened.Get<ListBox>(list).Items.Cast<object>());
				Assert.All(Options, option => Assert.True(reopened.Get<CheckBox>(option).Checked));
			}
		}

		[Fact]
		public void CancelledSaveWritesNoFileAndKeepsTheLastSavedOne()
		{
			AddDelete("lnk_add_LinkClicked", "500", "\\\\$aNote");
			string[] before = Directory.GetFiles(Application.StartupPath);
			// A cancelled save clears the dialog's file name and writes nothing beside the
			// executable.
			CallAnswering("cmdsave_Click", "Cancel");
			Assert.Equal("", Get<SaveFileDialog>("SD").FileName);
			Assert.Equal(before, Directory.GetFiles(Application.StartupPath));
			string script = Save(".pl");
			string saved = File.ReadAllText(script);
			AddDelete("lnk_add_LinkClicked", "590", "\\\\$aLocal");
			// After a real save, cancelling again leaves that file unchanged, although the entries
			// have since changed.
			CallAnswering("cmdsave_Click", "Cancel");
			Assert.Equal(saved, File.ReadAllText(script));
		}
	}
}
