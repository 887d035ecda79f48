/*
 * Builds a VBScript or Perl record-editing script from rules entered on a three-tab Windows Forms
 * dialog, and can reload those rules from a script it wrote. The Add/Delete and Modify tabs append
 * delimiter-separated entries to two list boxes, and the third tab holds a fixed set of options.
 * On save, cmdsave_Click empties the shared buffers gVars, gAddDel, gMod and gArgs, then calls
 * _processAdd, _processMod and _processAdditional in that order. Each of these adds generated code
 * to the buffers, which then fill the placeholders of a template read from UserDataPath's configs
 * folder. The raw entries also go into the script as comment lines through gArgs, and
 * cmd_Open_Click parses those lines back into the lists and checkboxes.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace script_wizard
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Offers HAS and REGEX. Its SelectedIndex is written into conditional entries as text: 0
		/// becomes a plain substring test in the generated code, and any other value becomes a
		/// regular-expression test.
		/// </summary>
		private System.Windows.Forms.ListBox lst_add_cond;
		private System.Windows.Forms.TextBox txt_add_arg;
		private System.Windows.Forms.CheckBox ck_add_cond;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.LinkLabel lnk_add;
		private System.Windows.Forms.LinkLabel lnk_delete;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Holds both ADD and DEL entries. lst_mod_param holds MOD entries. Both lists share
		/// contextMenu1 for deleting rows.
		/// </summary>
		private System.Windows.Forms.ListBox lst_add_param;
		private System.Windows.Forms.ComboBox cmd_add_field;
		private System.Windows.Forms.TextBox txt_add_data;
		private System.Windows.Forms.TextBox txt_add_ind;
		private System.Windows.Forms.ComboBox cmd_add_field_con;
		private System.Windows.Forms.ComboBox cmd_mod_field_con;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.CheckBox ck_mod_cond;
		private System.Windows.Forms.TextBox txt_mod_arg;
		private System.Windows.Forms.ListBox lst_mod_cond;
		private System.Windows.Forms.LinkLabel lnk_apply;
		private System.Windows.Forms.ComboBox cmd_mod_field;
		private System.Windows.Forms.TextBox txt_mod_find;
		private System.Windows.Forms.TextBox txt_mod_subfield;
		private System.Windows.Forms.TextBox txt_mod_replace;
		private System.Windows.Forms.CheckBox ck_mod_subfield;
		private System.Windows.Forms.ListBox lst_mod_param;
		private System.Windows.Forms.CheckBox ck_III_001;
		private System.Windows.Forms.CheckBox ck_III_punc;
		private System.Windows.Forms.CheckBox ck_III_949;
		private System.Windows.Forms.CheckBox ck_III_9xx;
		private System.Windows.Forms.CheckBox ck_III_sort;
		private System.Windows.Forms.SaveFileDialog SD;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem mnu_add_del;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox cmd_Open;
		private System.Windows.Forms.PictureBox cmdsave;
		/// <summary>
		/// Separates an entry's positions. The value is set in the constructor and used by every
		/// entry builder and by both generators when splitting.
		/// </summary>
		private string sDelimiter;
		/// <summary>
		/// Marker placed at the start of every saved-argument line. Just before writing, it is
		/// swapped for the script's comment character, so these lines do not run in the script but
		/// cmd_Open_Click can still find them.
		/// </summary>
		private string cDel;
		private System.Windows.Forms.PictureBox cmdClose;
		private System.Windows.Forms.ToolTip tTip;
		/// <summary>
		/// Declarations of the per-entry flag variables and of str_949, substituted for &lt;#NEW
		/// VARS#&gt;.
		/// </summary>
		private string gVars;
		/// <summary>
		/// Code substituted for &lt;#ADD/DELETE FIELD#&gt;. It appends new fields, the stashed
		/// results of conditional modify rules, the 949 line and the optional sort to Marc_String.
		/// </summary>
		private string gAddDel;
		/// <summary>
		/// One comment line per list entry and per checked option, substituted for
		/// &lt;#SAVED_ARGS#&gt;.
		/// </summary>
		private string gArgs;
		private System.Windows.Forms.OpenFileDialog OD;

		public Form1()
		{
			// Every parameter entry is split on this single character, so an entry reads by
			// position, as ePos names them: 0 the verb, 1 the condition (empty when
			// unconditional), 2 the field text, 3 (modify only) the add-subfield flag.
			sDelimiter = ((char)0x255).ToString();
			cDel="<#COMMENT#>";
			gVars="";
			gAddDel="";
			gArgs="";
			gMod="";
			// Platform path separator, used by LangPath, XMLPath and AppPath when joining folder
			// names.
			gslash=Path.DirectorySeparatorChar.ToString();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();                    
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the ToolTip created in InitializeComponent, so disposing the
			// container also releases the tooltip.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.cmd_add_field_con = new System.Windows.Forms.ComboBox();
            this.lst_add_param = new System.Windows.Forms.ListBox();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.mnu_add_del = new System.Windows.Forms.MenuItem();
            this.label6 = new System.Windows.Forms.Label();
            this.lnk_delete = new System.Windows.Forms.LinkLabel();
            this.lnk_add = new System.Windows.Forms.LinkLabel();
            this.cmd_add_field = new System.Windows.Forms.ComboBox();
            this.txt_add_data = new System.Windows.Forms.TextBox();
            this.txt_add_ind = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ck_add_cond = new System.Windows.Forms.CheckBox();
            this.txt_add_arg = new System.Windows.Forms.TextBox();
            this.lst_add_cond = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.cmd_mod_field_con = new System.Windows.Forms.ComboBox();
            this.lst_mod_param = new System.Windows.Forms.ListBox();
            this.label13 = new System.Windows.Forms.Label();
            this.ck_mod_subfield = new System.Windows.Forms.CheckBox();
            this.txt_mod_replace = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.lnk_apply = new System.Windows.Forms.LinkLabel();
            this.cmd_mod_field = new System.Windows.Forms.ComboBox();
            this.txt_mod_find = new System.Windows.Forms.TextBox();
            this.txt_mod_subfield = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.ck_mod_cond = new System.Windows.Forms.CheckBox();
            this.txt_mod_arg = new System.Windows.Forms.TextBox();
            this.lst_mod_cond = new System.Windows.Forms.ListBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.ck_III_sort = new System.Windows.Forms.CheckBox();
            this.ck_III_9xx = new System.Windows.Forms.CheckBox();
            this.ck_III_949 = new System.Windows.Forms.CheckBox();
            this.ck_III_punc = new System.Windows.Forms.CheckBox();
            this.ck_III_001 = new System.Windows.Forms.CheckBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.SD = new System.Windows.Forms.SaveFileDialog();
            this.cmd_Open = new System.Windows.Forms.PictureBox();
            this.cmdsave = new System.Windows.Forms.PictureBox();
            this.cmdClose = new System.Windows.Forms.PictureBox();
            this.tTip = new System.Windows.Forms.ToolTip(this.components);
            this.OD = new System.Windows.Forms.OpenFileDialog();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmd_Open)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdsave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdClose)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(416, 392);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.cmd_add_field_con);
            this.tabPage1.Controls.Add(this.lst_add_param);
            this.tabPage1.Controls.Add(this.label6);
            this.tabPage1.Controls.Add(this.lnk_delete);
            this.tabPage1.Controls.Add(this.lnk_add);
            this.tabPage1.Controls.Add(this.cmd_add_field);
            this.tabPage1.Controls.Add(this.txt_add_data);
            this.tabPage1.Controls.Add(this.txt_add_ind);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.ck_add_cond);
            this.tabPage1.Controls.Add(this.txt_add_arg);
            this.tabPage1.Controls.Add(this.lst_add_cond);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(4, 30);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(408, 358);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Add/Delete";
            // 
            // cmd_add_field_con
            // 
            this.cmd_add_field_con.Location = new System.Drawing.Point(32, 13);
            this.cmd_add_field_con.Name = "cmd_add_field_con";
            this.cmd_add_field_con.Size = new System.Drawing.Size(56, 26);
            this.cmd_add_field_con.TabIndex = 5;
            // 
            // lst_add_param
            // 
            this.lst_add_param.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lst_add_param.ContextMenu = this.contextMenu1;
            this.lst_add_param.ItemHeight = 18;
            this.lst_add_param.Location = new System.Drawing.Point(16, 240);
            this.lst_add_param.Name = "lst_add_param";
            this.lst_add_param.Size = new System.Drawing.Size(376, 110);
            this.lst_add_param.TabIndex = 16;
            this.lst_add_param.SelectedIndexChanged += new System.EventHandler(this.lst_add_param_SelectedIndexChanged);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnu_add_del});
            // 
            // mnu_add_del
            // 
            this.mnu_add_del.Index = 0;
            this.mnu_add_del.Text = "Delete Item";
            this.mnu_add_del.Click += new System.EventHandler(this.mnu_add_del_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(16, 216);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(90, 18);
            this.label6.TabIndex = 15;
            this.label6.Text = "Parameters:";
            // 
            // lnk_delete
            // 
            this.lnk_delete.AutoSize = true;
            this.lnk_delete.Location = new System.Drawing.Point(96, 184);
            this.lnk_delete.Name = "lnk_delete";
            this.lnk_delete.Size = new System.Drawing.Size(77, 18);
            this.lnk_delete.TabIndex = 4;
            this.lnk_delete.TabStop = true;
            this.lnk_delete.Text = "Delete Field";
            this.lnk_delete.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnk_delete_LinkClicked);
            // 
            // lnk_add
            // 
            this.lnk_add.AutoSize = true;
            this.lnk_add.Location = new System.Drawing.Point(16, 184);
            this.lnk_add.Name = "lnk_add";
            this.lnk_add.Size = new System.Drawing.Size(63, 18);
            this.lnk_add.TabIndex = 3;
            this.lnk_add.TabStop = true;
            this.lnk_add.Text = "Add Field";
            this.lnk_add.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnk_add_LinkClicked);
            // 
            // cmd_add_field
            // 
            this.cmd_add_field.Location = new System.Drawing.Point(16, 144);
            this.cmd_add_field.Name = "cmd_add_field";
            this.cmd_add_field.Size = new System.Drawing.Size(56, 26);
            this.cmd_add_field.TabIndex = 0;
            // 
            // txt_add_data
            // 
            this.txt_add_data.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_add_data.Location = new System.Drawing.Point(152, 144);
            this.txt_add_data.MaxLength = 10000;
            this.txt_add_data.Name = "txt_add_data";
            this.txt_add_data.Size = new System.Drawing.Size(232, 25);
            this.txt_add_data.TabIndex = 2;
            // 
            // txt_add_ind
            // 
            this.txt_add_ind.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_add_ind.Location = new System.Drawing.Point(88, 144);
            this.txt_add_ind.MaxLength = 2;
            this.txt_add_ind.Name = "txt_add_ind";
            this.txt_add_ind.Size = new System.Drawing.Size(40, 25);
            this.txt_add_ind.TabIndex = 1;
            this.txt_add_ind.Text = "\\\\";
            this.txt_add_ind.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(152, 120);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(82, 18);
            this.label5.TabIndex = 8;
            this.label5.Text = "Field Data:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(88, 120);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 18);
            this.label4.TabIndex = 7;
            this.label4.Text = "Inds.";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(16, 120);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(46, 18);
            this.label3.TabIndex = 6;
            this.label3.Text = "Field:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(352, 18);
            this.label2.TabIndex = 5;
            this.label2.Text = "--------------------------------------------------------------------------------" +
                "------";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ck_add_cond
            // 
            this.ck_add_cond.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ck_add_cond.Location = new System.Drawing.Point(24, 48);
            this.ck_add_cond.Name = "ck_add_cond";
            this.ck_add_cond.Size = new System.Drawing.Size(136, 16);
            this.ck_add_cond.TabIndex = 100;
            this.ck_add_cond.Text = "Use conditional";
            this.ck_add_cond.CheckedChanged += new System.EventHandler(this.ck_add_cond_CheckedChanged);
            // 
            // txt_add_arg
            // 
            this.txt_add_arg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_add_arg.Enabled = false;
            this.txt_add_arg.Location = new System.Drawing.Point(184, 16);
            this.txt_add_arg.MaxLength = 10000;
            this.txt_add_arg.Name = "txt_add_arg";
            this.txt_add_arg.Size = new System.Drawing.Size(208, 25);
            this.txt_add_arg.TabIndex = 7;
            // 
            // lst_add_cond
            // 
            this.lst_add_cond.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lst_add_cond.Enabled = false;
            this.lst_add_cond.ItemHeight = 18;
            this.lst_add_cond.Items.AddRange(new object[] {
            "HAS",
            "REGEX"});
            this.lst_add_cond.Location = new System.Drawing.Point(96, 16);
            this.lst_add_cond.Name = "lst_add_cond";
            this.lst_add_cond.Size = new System.Drawing.Size(72, 20);
            this.lst_add_cond.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "If";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.cmd_mod_field_con);
            this.tabPage2.Controls.Add(this.lst_mod_param);
            this.tabPage2.Controls.Add(this.label13);
            this.tabPage2.Controls.Add(this.ck_mod_subfield);
            this.tabPage2.Controls.Add(this.txt_mod_replace);
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.lnk_apply);
            this.tabPage2.Controls.Add(this.cmd_mod_field);
            this.tabPage2.Controls.Add(this.txt_mod_find);
            this.tabPage2.Controls.Add(this.txt_mod_subfield);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.ck_mod_cond);
            this.tabPage2.Controls.Add(this.txt_mod_arg);
            this.tabPage2.Controls.Add(this.lst_mod_cond);
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Location = new System.Drawing.Point(4, 30);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(408, 358);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Modify";
            // 
            // cmd_mod_field_con
            // 
            this.cmd_mod_field_con.Location = new System.Drawing.Point(32, 13);
            this.cmd_mod_field_con.Name = "cmd_mod_field_con";
            this.cmd_mod_field_con.Size = new System.Drawing.Size(56, 26);
            this.cmd_mod_field_con.TabIndex = 13;
            // 
            // lst_mod_param
            // 
            this.lst_mod_param.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lst_mod_param.ContextMenu = this.contextMenu1;
            this.lst_mod_param.ItemHeight = 18;
            this.lst_mod_param.Location = new System.Drawing.Point(16, 288);
            this.lst_mod_param.Name = "lst_mod_param";
            this.lst_mod_param.Size = new System.Drawing.Size(376, 56);
            this.lst_mod_param.TabIndex = 27;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(16, 264);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(90, 18);
            this.label13.TabIndex = 26;
            this.label13.Text = "Parameters:";
            // 
            // ck_mod_subfield
            // 
            this.ck_mod_subfield.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ck_mod_subfield.Location = new System.Drawing.Point(16, 224);
            this.ck_mod_subfield.Name = "ck_mod_subfield";
            this.ck_mod_subfield.Size = new System.Drawing.Size(200, 24);
            this.ck_mod_subfield.TabIndex = 25;
            this.ck_mod_subfield.Text = "Add subfield if not present";
            // 
            // txt_mod_replace
            // 
            this.txt_mod_replace.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_mod_replace.Location = new System.Drawing.Point(16, 192);
            this.txt_mod_replace.MaxLength = 10000;
            this.txt_mod_replace.Name = "txt_mod_replace";
            this.txt_mod_replace.Size = new System.Drawing.Size(200, 25);
            this.txt_mod_replace.TabIndex = 11;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(16, 168);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(102, 18);
            this.label12.TabIndex = 23;
            this.label12.Text = "Replace With:";
            // 
            // lnk_apply
            // 
            this.lnk_apply.AutoSize = true;
            this.lnk_apply.Location = new System.Drawing.Point(240, 192);
            this.lnk_apply.Name = "lnk_apply";
            this.lnk_apply.Size = new System.Drawing.Size(41, 18);
            this.lnk_apply.TabIndex = 12;
            this.lnk_apply.TabStop = true;
            this.lnk_apply.Text = "Apply";
            this.lnk_apply.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnk_apply_LinkClicked);
            // 
            // cmd_mod_field
            // 
            this.cmd_mod_field.Location = new System.Drawing.Point(16, 128);
            this.cmd_mod_field.Name = "cmd_mod_field";
            this.cmd_mod_field.Size = new System.Drawing.Size(56, 26);
            this.cmd_mod_field.TabIndex = 8;
            // 
            // txt_mod_find
            // 
            this.txt_mod_find.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_mod_find.Location = new System.Drawing.Point(184, 128);
            this.txt_mod_find.MaxLength = 10000;
            this.txt_mod_find.Name = "txt_mod_find";
            this.txt_mod_find.Size = new System.Drawing.Size(200, 25);
            this.txt_mod_find.TabIndex = 10;
            // 
            // txt_mod_subfield
            // 
            this.txt_mod_subfield.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_mod_subfield.Location = new System.Drawing.Point(96, 128);
            this.txt_mod_subfield.MaxLength = 2;
            this.txt_mod_subfield.Name = "txt_mod_subfield";
            this.txt_mod_subfield.Size = new System.Drawing.Size(40, 25);
            this.txt_mod_subfield.TabIndex = 9;
            this.txt_mod_subfield.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(184, 104);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(77, 18);
            this.label9.TabIndex = 17;
            this.label9.Text = "Find Text:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(88, 104);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(63, 18);
            this.label10.TabIndex = 16;
            this.label10.Text = "Subfield";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(16, 104);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(46, 18);
            this.label11.TabIndex = 15;
            this.label11.Text = "Field:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 72);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(352, 18);
            this.label7.TabIndex = 11;
            this.label7.Text = "--------------------------------------------------------------------------------" +
                "------";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ck_mod_cond
            // 
            this.ck_mod_cond.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ck_mod_cond.Location = new System.Drawing.Point(24, 48);
            this.ck_mod_cond.Name = "ck_mod_cond";
            this.ck_mod_cond.Size = new System.Drawing.Size(136, 16);
            this.ck_mod_cond.TabIndex = 101;
            this.ck_mod_cond.Text = "Use conditional";
            this.ck_mod_cond.CheckedChanged += new System.EventHandler(this.ck_mod_cond_CheckedChanged);
            // 
            // txt_mod_arg
            // 
            this.txt_mod_arg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txt_mod_arg.Enabled = false;
            this.txt_mod_arg.Location = new System.Drawing.Point(184, 16);
            this.txt_mod_arg.MaxLength = 10000;
            this.txt_mod_arg.Name = "txt_mod_arg";
            this.txt_mod_arg.Size = new System.Drawing.Size(208, 25);
            this.txt_mod_arg.TabIndex = 15;
            // 
            // lst_mod_cond
            // 
            this.lst_mod_cond.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lst_mod_cond.Enabled = false;
            this.lst_mod_cond.ItemHeight = 18;
            this.lst_mod_cond.Items.AddRange(new object[] {
            "HAS",
            "REGEX"});
            this.lst_mod_cond.Location = new System.Drawing.Point(96, 16);
            this.lst_mod_cond.Name = "lst_mod_cond";
            this.lst_mod_cond.Size = new System.Drawing.Size(72, 20);
            this.lst_mod_cond.TabIndex = 14;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(16, 16);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(17, 18);
            this.label8.TabIndex = 6;
            this.label8.Text = "If";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.ck_III_sort);
            this.tabPage3.Controls.Add(this.ck_III_9xx);
            this.tabPage3.Controls.Add(this.ck_III_949);
            this.tabPage3.Controls.Add(this.ck_III_punc);
            this.tabPage3.Controls.Add(this.ck_III_001);
            this.tabPage3.Controls.Add(this.label15);
            this.tabPage3.Controls.Add(this.label14);
            this.tabPage3.Location = new System.Drawing.Point(4, 30);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(408, 358);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Additional Options";
            // 
            // ck_III_sort
            // 
            this.ck_III_sort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ck_III_sort.Location = new System.Drawing.Point(40, 184);
            this.ck_III_sort.Name = "ck_III_sort";
            this.ck_III_sort.Size = new System.Drawing.Size(184, 24);
            this.ck_III_sort.TabIndex = 22;
            this.ck_III_sort.Text = "Sort fields numerically";
            // 
            // ck_III_9xx
            // 
            this.ck_III_9xx.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ck_III_9xx.Location = new System.Drawing.Point(40, 120);
            this.ck_III_9xx.Name = "ck_III_9xx";
            this.ck_III_9xx.Size = new System.Drawing.Size(184, 16);
            this.ck_III_9xx.TabIndex = 21;
            this.ck_III_9xx.Text = "Remove 9xx fields";
            // 
            // ck_III_949
            // 
            this.ck_III_949.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ck_III_949.Location = new System.Drawing.Point(40, 96);
            this.ck_III_949.Name = "ck_III_949";
            this.ck_III_949.Size = new System.Drawing.Size(232, 24);
            this.ck_III_949.TabIndex = 20;
            this.ck_III_949.Text = "Add bibliographic overlay (949)";
            // 
            // ck_III_punc
            // 
            this.ck_III_punc.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ck_III_punc.Location = new System.Drawing.Point(40, 72);
            this.ck_III_punc.Name = "ck_III_punc";
            this.ck_III_punc.Size = new System.Drawing.Size(184, 24);
            this.ck_III_punc.TabIndex = 19;
            this.ck_III_punc.Text = "Correct III puncuation";
            // 
            // ck_III_001
            // 
            this.ck_III_001.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ck_III_001.Location = new System.Drawing.Point(40, 56);
            this.ck_III_001.Name = "ck_III_001";
            this.ck_III_001.Size = new System.Drawing.Size(184, 16);
            this.ck_III_001.TabIndex = 18;
            this.ck_III_001.Text = "Correct III 001";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(24, 152);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(107, 18);
            this.label15.TabIndex = 17;
            this.label15.Text = "Other Options:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(24, 24);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(142, 18);
            this.label14.TabIndex = 16;
            this.label14.Text = "III Specific Options:";
            // 
            // cmd_Open
            // 
            this.cmd_Open.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cmd_Open.Image = ((System.Drawing.Image)(resources.GetObject("cmd_Open.Image")));
            this.cmd_Open.Location = new System.Drawing.Point(264, 416);
            this.cmd_Open.Name = "cmd_Open";
            this.cmd_Open.Size = new System.Drawing.Size(32, 32);
            this.cmd_Open.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.cmd_Open.TabIndex = 3;
            this.cmd_Open.TabStop = false;
            this.cmd_Open.Click += new System.EventHandler(this.cmd_Open_Click);
            // 
            // cmdsave
            // 
            this.cmdsave.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cmdsave.Image = ((System.Drawing.Image)(resources.GetObject("cmdsave.Image")));
            this.cmdsave.Location = new System.Drawing.Point(312, 416);
            this.cmdsave.Name = "cmdsave";
            this.cmdsave.Size = new System.Drawing.Size(32, 32);
            this.cmdsave.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.cmdsave.TabIndex = 4;
            this.cmdsave.TabStop = false;
            this.cmdsave.Click += new System.EventHandler(this.cmdsave_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cmdClose.Image = ((System.Drawing.Image)(resources.GetObject("cmdClose.Image")));
            this.cmdClose.Location = new System.Drawing.Point(360, 416);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(32, 32);
            this.cmdClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.cmdClose.TabIndex = 5;
            this.cmdClose.TabStop = false;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 456);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdsave);
            this.Controls.Add(this.cmd_Open);
            this.Controls.Add(this.tabControl1);
            this.Font = new System.Drawing.Font("Arial Unicode MS", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Script Wizard";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmd_Open)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdsave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdClose)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Blocks until the form closes. The STAThread attribute gives the single-threaded
			// apartment that the file dialogs need.
			Application.Run(new Form1());
		}

		/// <summary>
		/// The condition list, condition field and argument box start disabled in the designer and
		/// are toggled together. The entry builders, however, test ck_add_cond.Checked rather than
		/// these Enabled states.
		/// </summary>
		private void ck_add_cond_CheckedChanged(object sender, System.EventArgs e)
		{
			if (ck_add_cond.Checked==true)
			{
				lst_add_cond.Enabled=true;
				cmd_add_field_con.Enabled=true;
				txt_add_arg.Enabled=true;

			}
			else
			{
				lst_add_cond.Enabled=false;
				cmd_add_field_con.Enabled=false;
				txt_add_arg.Enabled=false;
			}

		}

		/// <summary>
		/// Same toggling for the Modify tab's condition controls, which also start disabled.
		/// </summary>
		private void ck_mod_cond_CheckedChanged(object sender, System.EventArgs e)
		{
			if (ck_mod_cond.Checked==true)
			{
				cmd_mod_field_con.Enabled=true;
				txt_mod_arg.Enabled=true;
				lst_mod_cond.Enabled=true;
			}
			else 
			{
				cmd_mod_field_con.Enabled=false;
				txt_mod_arg.Enabled=false;
				lst_mod_cond.Enabled=false;
			}
		}

		/// <summary>
		/// Builds a DEL entry in the same layout lnk_add_LinkClicked uses. Unlike Add, it leaves
		/// the inputs filled, so several similar deletes can be queued. Any exception is caught and
		/// the list is left as it was.
		/// </summary>
		private void lnk_delete_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				string sData="" ;
				if (ck_add_cond.Checked==false)
				{
					// Unconditional form: an empty condition slot between two delimiters, then '='
					// + tag + two spaces + indicators + data. For example, tag 500, indicators \\
					// and data $aNote give DEL, an empty slot, then =500  \\$aNote.
					sData="DEL" + sDelimiter + sDelimiter + "=" + cmd_add_field.Text +
						"  " + txt_add_ind.Text + txt_add_data.Text;
					lst_add_param.Items.Add(sData);

				}
				else
				{
					// Conditional form: the condition slot holds '=' + condition tag, the
					// condition list index and the argument, separated by tabs. _processAdd
					// recognises a conditional entry only by the tab in this slot.
					sData="DEL" + sDelimiter + "=" + cmd_add_field_con.Text + "\t" + lst_add_cond.SelectedIndex + 
						"\t" + txt_add_arg.Text + sDelimiter + "=" + cmd_add_field.Text +
						"  " + txt_add_ind.Text + txt_add_data.Text;
					lst_add_param.Items.Add(sData);
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Both parameter lists share this menu, so focus decides which list loses its selected
		/// row. Nothing is removed when the focused list has no selection.
		/// </summary>
		private void mnu_add_del_Click(object sender, System.EventArgs e)
		{
			if (lst_add_param.Focused==true)
			{
				if (lst_add_param.SelectedIndex > -1)
				{
					lst_add_param.Items.RemoveAt(lst_add_param.SelectedIndex);
				}
			}
			else if (lst_mod_param.Focused==true)
			{
				if (lst_mod_param.SelectedIndex > -1)
				{
					lst_mod_param.Items.RemoveAt(lst_mod_param.SelectedIndex);
				}
			}
			else
			{
				MessageBox.Show("Select an item from the parameter list to edit.","MarcEdit 5.0");
			}
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			tTip.SetToolTip(cmdsave,"Save Script File");
			tTip.SetToolTip(cmdClose,"Close Window");
			tTip.SetToolTip(cmd_Open,"Edit Script File");
			// Index 0 is LDR, and 1 to 999 become three-digit tags (7 gives 007). All four field
			// combos therefore offer LDR and 001 to 999.
			string[] StrArray= new String[1000];
			for (int i= 1; i< 1000; i++ )
			{
				StrArray[i]=i.ToString("000");
			}
			StrArray[0] = "LDR";
			cmd_add_field.Items.AddRange(StrArray);
			cmd_mod_field.Items.AddRange(StrArray);
			cmd_add_field_con.Items.AddRange(StrArray);
			cmd_mod_field_con.Items.AddRange(StrArray);
			// Both condition lists start on HAS, so an entry carries index 0 unless REGEX is
			// picked.
			lst_add_cond.SelectedIndex=0;
			lst_mod_cond.SelectedIndex=0;
		}

		/// <summary>
		/// Builds an ADD entry with the same positions as a DEL entry. See lnk_delete_LinkClicked
		/// for the layout and an example.
		/// </summary>
		private void lnk_add_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			string sData="" ;
			try
			{
				if (ck_add_cond.Checked==false)
				{
					sData="ADD" + sDelimiter + sDelimiter + "=" + cmd_add_field.Text +
						"  " + txt_add_ind.Text + txt_add_data.Text;
					lst_add_param.Items.Add(sData);
				}
				else
				{
					sData="ADD" + sDelimiter + "=" + cmd_add_field_con.Text + "\t" + 
						lst_add_cond.SelectedIndex +	"\t" + txt_add_arg.Text + sDelimiter + "=" + 
						cmd_add_field.Text + "  " + txt_add_ind.Text + txt_add_data.Text;

					lst_add_param.Items.Add(sData);
				}
				// The inputs are cleared only after the entry is added. This includes the
				// indicator box, which loses its designer default, so the next field needs its
				// indicators typed again.
				cmd_add_field.Text="";
				cmd_add_field_con.Text="";
				lst_add_cond.Text="";
				txt_add_arg.Text="";
				txt_add_ind.Text="";
				txt_add_data.Text="";
			}
			catch
			{}

		}

		/// <summary>
		/// Builds a MOD entry. Position 2 holds the target and the find/replace texts, and position
		/// 3 holds the add-subfield choice.
		/// </summary>
		private void lnk_apply_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				string sData="";
				if (ck_mod_cond.Checked==true)
				{
					// Conditional form. The condition tag is stored without a leading '=', which
					// _processMod adds back. Position 2 is '=' + tag + subfield code, then find
					// and replace text after tabs, for example =245a, foo, bar. Position 3 is the
					// checkbox as True or False, compared case-insensitively later.
					sData = "MOD" + sDelimiter + cmd_mod_field_con.Text + "\t" + lst_mod_cond.SelectedIndex +
						"\t" + txt_mod_arg.Text + sDelimiter + "=" + cmd_mod_field.Text + 
						txt_mod_subfield.Text + "\t" + txt_mod_find.Text + "\t" + txt_mod_replace.Text + 
						sDelimiter + ck_mod_subfield.Checked;
				}
				else
				{
					// Unconditional form: an empty condition slot, then the same target,
					// find/replace and flag positions as the conditional form.
					sData = "MOD" + sDelimiter + sDelimiter + "=" + cmd_mod_field.Text + 
						txt_mod_subfield.Text + "\t" + txt_mod_find.Text + "\t" + txt_mod_replace.Text + 
						sDelimiter + ck_mod_subfield.Checked;

				}
				lst_mod_param.Items.Add(sData);
			}
			catch
			{}
		}

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void cmdsave_Click(object sender, System.EventArgs e)
		{
			// The buffers are fields shared by the generators. Without emptying them here, a
			// second save would repeat the code from the first save.
			gVars="";
			gAddDel="";
			gMod="";
			gArgs="";
			string sFilename="";
			int i;
			SD.DefaultExt=".vbs";
			SD.Filter="VBscript .vbs|*.vbs|PERL Scripts .pl|*.pl|All Files *.*|*.*";
			eScript type=eScript.vbscript;
			SD.InitialDirectory=Application.StartupPath;

			// A cancelled dialog or an empty file name ends the save with nothing written.
			if (SD.ShowDialog()==DialogResult.OK && SD.FileName!="")
			{
				sFilename=SD.FileName;
			}

			else
			{
				return;
			}

			string tFilename="";
			
			// Only a name ending in .pl, in any case, selects Perl and its template. Every other
			// name, .vbs or not, gets the VBScript template.
			if (sFilename.ToLower().EndsWith(".pl") == true)
			{
				tFilename="perl_template.pl";
				type=eScript.perl;
			}
			else
			{
				tFilename="vbscript_template.vbs";
				type=eScript.vbscript;
			}

			// DEL entries live in lst_add_param as well, so they are also saved under ADD:. The
			// verb at the start of each entry keeps the two apart on reload.
			if (lst_add_param.Items.Count>0)
			{
				for (i=0; i<lst_add_param.Items.Count; i++)
				{
					gArgs = gArgs + cDel + "ADD:" + lst_add_param.Items[i].ToString() +
						System.Environment.NewLine;
				}
				_processAdd(lst_add_param,type);
			}
			if (lst_mod_param.Items.Count>0)
			{
				for (i=0; i<lst_mod_param.Items.Count; i++)
				{
					gArgs = gArgs + cDel + "MOD:" + lst_mod_param.Items[i].ToString() +
						System.Environment.NewLine;
				}
				_processMod(lst_mod_param,type);
			}
			// This call must come after the other two generators. It puts the 001 and punctuation
			// code in front of gMod, so they run before the user's rules. It puts the 949 capture
			// and the 9xx removal after those rules, and puts sorting last in gAddDel.
			_processAdditional(type);
			// Each checked option is recorded as a marker such as III:true, which cmd_Open_Click
			// looks for to tick the box again.
			if (ck_III_001.Checked==true)
			{
				gArgs = gArgs + cDel + "III:true" + System.Environment.NewLine;
			}
			if (ck_III_punc.Checked==true)
			{
				gArgs = gArgs + cDel + "PUNCT:true" + System.Environment.NewLine;
			}
			if (ck_III_949.Checked==true)
			{
				gArgs = gArgs + cDel + "949:true" + System.Environment.NewLine;
			}
			if (ck_III_9xx.Checked==true)
			{
				gArgs = gArgs + cDel + "9xx:true" + System.Environment.NewLine;
			}
			if (ck_III_sort.Checked==true)
			{
				gArgs = gArgs + cDel + "SORT:true" + System.Environment.NewLine;
			}
			//Now read the templatefile
			UTF8Encoding enc = new UTF8Encoding(false);
			// The template is read before the output file is opened. If the template is missing,
			// this line throws and any existing file at sFilename is left untouched.
			StreamReader SR = new StreamReader( UserDataPath() + "configs" + 
				Path.DirectorySeparatorChar + tFilename, System.Text.Encoding.UTF8);
			// With append set to false, an existing file is replaced. The text is written as UTF-8
			// without a byte order mark.
			StreamWriter SW = new StreamWriter(sFilename,false,enc);

			string sLine=SR.ReadToEnd() ;
			SR.Close();
			// Each placeholder is replaced with plain string replacement, so every occurrence of a
			// placeholder in the template receives the same text.
			sLine=sLine.Replace("<#CURRENT_DATE#>", DateTime.Now.ToShortDateString());
			sLine=sLine.Replace("<#NEW VARS#>", gVars);
			sLine=sLine.Replace("<#ADD/DELETE FIELD#>",gAddDel);
			sLine=sLine.Replace("<#MOD FIELD#>",gMod);
			// cDel becomes the dialect's comment character, ' for VBScript and # for Perl. Each
			// saved line then reads like 'ADD:<entry> in the finished script.
			if (gArgs.Length > 0)
			{
				switch(type)
				{
					case eScript.vbscript:
						gArgs=gArgs.Replace(cDel,"'");
						break;
					case eScript.perl:
						gArgs=gArgs.Replace(cDel,"#");
						break;
					default:
						break;
				}
				sLine=sLine.Replace("<#SAVED_ARGS#>",gArgs);
			}
			else
			{
				// When there is nothing to save, the placeholder is still removed, so it does not
				// remain in the script.
				sLine = sLine.Replace("<#SAVED_ARGS#>","");
			}
			SW.Write(sLine);
			SW.Close();
			MessageBox.Show("Script file has been generated successfully.","MarcEdit 5.0");
		}

		/// <summary>
		/// Readies an entry's texts for the script's string literals: Perl's single quotes take \
		/// and ' behind a backslash, VBScript doubles ".
		/// </summary>
		private string _quote(string sEntry, eScript type)
		{
			// Example: O'Brien becomes O\'Brien for Perl, and say "hi" becomes say ""hi"" for
			// VBScript. The whole entry is escaped, so every position passes through this, tags
			// included.
			if (type==eScript.perl)
			{
				return sEntry.Replace("\\", "\\\\").Replace("'", "\\'");
			}
			return sEntry.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Turns each ADD or DEL entry into script code. The entry's list index x names its flag
		/// variable, so no two entries share a flag, and the bool_ prefix stays apart from
		/// _processMod's bool_mod_ names.
		/// </summary>
		private void _processAdd(ListBox s, eScript type)
		{
			for (int x=0; x < s.Items.Count;x++)
			{
				// Escaping happens before splitting. This is harmless because the delimiter
				// character is none of the three characters _quote rewrites.
				string[] StrArray=_quote(s.Items[x].ToString(), type).Split(sDelimiter.ToCharArray());
	
				// Only conditional entries have a tab in the condition slot. That slot splits into
				// subArray[0] (=tag), subArray[1] (list index) and subArray[2] (argument).
				if (StrArray[(int)ePos.enumCond].IndexOf("\t")>-1)
				{
					string[] subArray=StrArray[(int)ePos.enumCond].Split("\t".ToCharArray());

					switch(type)
					{
						case eScript.perl:
							// Index 0 (HAS) is generated as an index() substring test. Any other
							// index is generated as a case-insensitive pattern match.
							if (subArray[1]=="0")
								//this is checking to see if there is a comparative value -- if
								//so, this will be the code at processing
							{
								// A conditional delete blanks the line whose tag and text meet the
								// condition. The entry's field text at position 2 is not read in
								// this branch.
								if (StrArray[(int)ePos.enumMod].ToUpper()=="DEL" )
								{
									gMod = gMod + "if (substr($str_Data, 0, 4) eq '" + subArray[0] + "') {\r\n"+
									"if (index($str_Data, '" + subArray[2] + "')>-1) {\r\n"+
									"$str_Data = '';\r\n"+
									"}\r\n}\r\n\r\n";
								}
								else
								{
									// A conditional add has three parts. A flag is declared in
									// gVars. Code in gMod raises the flag when a line with the
									// condition tag passes. Code in gAddDel appends the new field
									// while the flag is raised, then lowers it so the next pass
									// starts clear.
									gVars = gVars + "my $bool_" + x.ToString() + "=-1;\r\n";

									gAddDel = gAddDel + "if ($bool_" + x.ToString()+"==1) {\r\n$Marc_String .= '"+
										StrArray[(int)ePos.enumVal] + "' . \"\\r\\n\";\r\n}\r\n"+
										"$bool_" + x.ToString()+"=-1;\r\n";
									gMod = gMod + "if (substr($str_Data,0,4) eq '" + subArray[0] + "') {\r\n"+
										"if (index($str_Data, '" + subArray[2] + "')>-1) {\r\n$bool_"+ x.ToString() +
										"=1;\r\n}\r\n}\r\n\r\n";

								}
							}
							else
							{
								if (StrArray[(int)ePos.enumMod].ToUpper()=="DEL" )
								{
									// The pattern is tested with /i against the whole line, tag
									// included, so it can match the tag text itself.
									gMod = gMod + "if (substr($str_Data,0, 4) eq '" + subArray[0] + 
										"'){\r\n$str_Pattern = '" + subArray[2] + 
										"';\r\n$bool_matches = -1;\r\nif ($str_Data =~ /$str_Pattern/i) {\r\n$bool_matches = 1;\r\n}\r\n"+
										"#==========================================\r\n" +
										"# If there is a match, we set a flag \r\n" +
										"#==========================================\r\n"+
										"if ($bool_matches==1) {\r\n$str_Data='';\r\n}\r\n}\r\n";
								}
								else
								{
									// Same three-part flag scheme as the HAS branch; only the test
									// in gMod differs.
									gVars = gVars + "my $bool_" + x.ToString() + "=-1;\r\n";

									gAddDel = gAddDel + "if ($bool_" + x.ToString()+"==1) {\r\n$Marc_String .= '"+
										StrArray[(int)ePos.enumVal] + "' . \"\\r\\n\"\r\n}\r\n"+
										"$bool_" + x.ToString()+"=-1;\r\n";
									gMod = gMod + "if (substr($str_Data,0, 4) eq '" + subArray[0] + 
										"'){\r\n$str_Pattern = '" + subArray[2] + 
										"';\r\n$bool_matches = -1;\r\nif ($str_Data =~ /$str_Pattern/i) {\r\n$bool_matches = 1;\r\n}\r\n"+
										"#==========================================\r\n" +
										"# If there is a match, we set a flag \r\n" +
										"#==========================================\r\n"+
										"if ($bool_matches==1) {\r\n$bool_" + x.ToString() +
										"=1;\r\n}\r\n}\r\n";
								}
							}
							break;
						case eScript.vbscript:
							// The VBScript cases mirror the Perl ones: Instr for HAS, obj_Reg for
							// patterns, and flags declared with dim that are tested against true.
							if (subArray[1]=="0")
								//this is checking to see if there is a comparative value -- if
								//so, this will be the code at processing
							{
								if (StrArray[(int)ePos.enumMod].ToUpper()=="DEL" )
								{
									gMod = gMod + "If Left(str_Data,4)=\"" + subArray[0] + "\" then\r\n"+
										"if instr(str_Data, \"" + subArray[2] + "\")<>0 then\r\n"+
										"str_Data = \"\"\r\n"+
										"end if\r\n"+
										"end if\r\n\r\n";
								}
								else
								{
									gVars = gVars + "dim bool_" + x.ToString() + "\r\n";

									gAddDel = gAddDel + "If bool_" + x.ToString()+"=true then\r\n"+
										"Marc_String = Marc_String & \""+
										StrArray[(int)ePos.enumVal] + "\" + vbcrlf\r\nend if\r\n"+
										"bool_" + x.ToString()+"=false\r\n";
									gMod = gMod + "If Left(str_Data,4)=\"" + subArray[0] + 
										"\" then\r\n"+
										"if instr(str_Data, \"" + subArray[2] + "\")<>0 then\r\n"+
										"bool_" + x.ToString() + "=true\r\nend if\r\nend if\r\n\r\n";
								}
							}
							else
							{
								if (StrArray[(int)ePos.enumMod].ToUpper()=="DEL" )
								{
									// The generated text uses obj_Reg without creating it, so the
									// VBScript template has to provide that object. Pattern and
									// IgnoreCase are set again before every Execute.
									gMod = gMod + "If Left(str_Data, 4)=\"" + 
										subArray[0] + "\" then\r\n" +
										"str_Pattern = \"" + subArray[2] + "\"\r\n" +
										"obj_Reg.Pattern = str_Pattern\r\n" +
										"obj_Reg.IgnoreCase=true\r\n" +
										"bool_matches = false \r\n" +
										"Set Matches = Obj_Reg.Execute(str_Data)\r\n" +
										"For Each Match in Matches   'Check for a match\r\n" +
										"bool_matches = True\r\n" +
										"Exit For\r\n" +
										"Next \r\n" +
										"'==========================================\r\n" +
										"' If there is a match, we set a flag \r\n" +
										"'==========================================\r\n" +
										"if bool_matches=true then\r\n" +
										"str_Data=\"\"\r\n" +
										"end if\r\n" +
										"End if\r\n";
								}
								else
								{
									// As in Perl, the flag is raised during field processing and
									// read, then reset, in the add section.
									gVars = gVars + "dim bool_" + x.ToString() + "\r\n";

									gAddDel = gAddDel + "If bool_" + x.ToString()+"=true then\r\n"+
										"Marc_String = Marc_String & \""+
										StrArray[(int)ePos.enumVal] + "\" + vbcrlf\r\nend if\r\n"+
										"bool_" + x.ToString()+"=false\r\n";
									gMod = gMod + "If Left(str_Data, 4)=\"" + 
										subArray[0] + "\" then\r\n" +
										"str_Pattern = \"" + subArray[2] + "\"\r\n" +
										"obj_Reg.Pattern = str_Pattern\r\n" +
										"obj_Reg.IgnoreCase=true\r\n" +
										"bool_matches = false \r\n" +
										"Set Matches = Obj_Reg.Execute(str_Data)\r\n" +
										"For Each Match in Matches   'Check for a match\r\n" +
										"bool_matches = True\r\n" +
										"Exit For\r\n" +
										"Next \r\n" +
										"'==========================================\r\n" +
										"' If there is a match, we set a flag \r\n" +
										"'==========================================\r\n" +
										"if bool_matches=true then\r\n" +
										"bool_" + x.ToString() + "=true\r\n" +
										"end if\r\n" +
										"End if\r\n";
								}
							}
							break;
						default:
							break;
					}


				}
				else
				{
					switch(type) 
					{
						case eScript.perl:
							// An unconditional add appends its field text to Marc_String followed
							// by a CRLF, with no test at run time.
							if (StrArray[(int)ePos.enumMod].ToUpper()=="ADD")
							{
								gAddDel = gAddDel + "$Marc_String .= '" + StrArray[(int)ePos.enumVal] +
									"' . \"\\r\\n\";\r\n";
							}
							else
							{
								// As in VBScript, only fields that hold the data after the
								// indicators (offset 8) are blanked, and with no data every field
								// with that tag. substr runs in the script, on the unescaped text.
								gMod = gMod + "if (substr($str_Data,0,4) eq '" + 
									StrArray[(int)ePos.enumVal].Substring(0,4) + "' && index($str_Data, substr('" + StrArray[(int)ePos.enumVal] + "', 8))>-1) {\r\n$str_Data = '';\r\n}\r\n\r\n";
							}
							break;

						case eScript.vbscript:
						{
							if (StrArray[(int)ePos.enumMod].ToUpper() == "ADD")
							{
								// The field text lands inside a double-quoted VBScript literal,
								// which is why _quote doubled any quotes in it.
								gAddDel = gAddDel + "Marc_String = Marc_string + \"" +
									StrArray[(int)ePos.enumVal] + "\" & vbcrlf\r\n";
							}
							else
							{
								// Substring(0,4) needs at least four characters of field text,
								// such as =500. A shorter text throws out of cmdsave_Click before
								// anything is written.
								gMod = gMod + "if Left(str_Data,4) =\"" +StrArray[(int)ePos.enumVal].Substring(0,4) + "\" then\r\n";
								// Offset 8 skips =tag (4 characters), two spaces and two indicator
								// characters. So =500  \\$aNote searches for $aNote. With no data,
								// every line with that tag is blanked.
								if (StrArray[(int)ePos.enumVal].Length>8) 
								{
									gMod = gMod + "if Instr(str_Data, \"" + StrArray[(int)ePos.enumVal].Substring(8) +
										"\") > 0 then\r\n";
									gMod = gMod + "str_Data = \"\"\r\n";
									gMod = gMod + "end if\r\n";

								}	
								else
								{
									gMod = gMod + "str_Data = \"\"\r\n";
								}
									
								gMod = gMod + "end if\r\n\r\n";
							}
							break;
						}
						default:
							break;
					}

				}
			}
		}

		/// <summary>
		/// Turns each MOD entry into subfield find-and-replace code. Conditional entries stash the
		/// original line and the changed line per entry, and the add section chooses between them.
		/// </summary>
		private void _processMod(ListBox s, eScript type)
		{
			for (int x=0; x < s.Items.Count;x++)
			{
				string[] StrArray=_quote(s.Items[x].ToString(), type).Split(sDelimiter.ToCharArray());
				string[] subArray;
				string[] subMod;
				string sOverwrite;

				switch (type)
				{
					case eScript.vbscript:
						// The tab test decides between conditional and unconditional entries, the
						// same way it does in _processAdd.
						if (StrArray[(int)ePos.enumCond].IndexOf("\t")>-1)
						{
							subArray=StrArray[(int)ePos.enumCond].Split("\t".ToCharArray());
							subMod=StrArray[(int)ePos.enumVal].Split("\t".ToCharArray());
							sOverwrite=StrArray[(int)ePos.enumPresent];
							// MOD entries store the condition tag without '='. One is added here
							// so it compares against the first four characters of a line, such as
							// =650.
							if (subArray[0].StartsWith("=")==false)
							{
								subArray[0]="=" + subArray[0];
							}
							
							if (subArray[1]=="0")
								//the next few lines is used when no comparative
								//exists
							{
								gVars = gVars + "Dim bool_mod_" + x.ToString() + "\r\n";
								// bool_mod_string_N holds the rebuilt field and bool_mod_orig_N the
								// original. The original is blanked during field processing; gAddDel
								// appends the rebuilt text if the condition held, else the original.
								gAddDel = gAddDel + "If bool_mod_" + x.ToString() + 
									"=true then\r\n" + "Marc_String = Marc_String & bool_mod_string_"+
									x.ToString() + "\r\nelse\r\nMarc_String = Marc_String & bool_mod_orig_" + x.ToString() + "\r\nend if\r\n" +
									"bool_mod_" + x.ToString() + "=false\r\nbool_mod_string_" + x.ToString() + "=\"\"\r\nbool_mod_orig_" + x.ToString() + "=\"\"\r\n";
								// The target =245a gives tag =245 from its first four characters
								// and subfield code a from the fifth (Mid is 1-based). The line is
								// split on $, and in each piece starting with that code, find is
								// replaced by replace. The found flag is raised for a matching
								// subfield even when the find text is absent from it. Because the
								// choice is deferred to gAddDel, the condition field may come
								// before or after the changed field.
								gMod = gMod + "If Left(str_Data, 4)=\"" +
									subArray[0] + "\" then\r\n" + 
									"if Instr(str_Data, \"" + subArray[2] +
									"\")<>0 then\r\nbool_mod_" + x.ToString()+ 
									"=true\r\nend if\r\n" + "end if\r\n\r\n'===========================================\r\n' Modify subfields with " +
									subMod[0] + "\r\n'===========================================\r\n\r\n"+
									"str_subfield = Mid(\"" + subMod[0] + "\",5,1)\r\n"+
									"bool_mod_found = false \r\n"+
									"if left(str_Data, 4) = \"" + subMod[0].Substring(0,4) + "\" then\r\n" +
									"tmp_array = split(str_Data, \"$\")\r\n"+
									"for x = 0 to Ubound(tmp_array)\r\n"+
									"if Left(tmp_array(x), 1) = str_subfield then\r\n" +
									"if Instr(tmp_array(x), \"" + subMod[1] +"\")<>0 then\r\n"+
									"tmp_array(x) = Replace(tmp_array(x), \"" + subMod[1] 	+ "\",\"" +
									subMod[2] + "\")\r\nend if\r\n\r\n" +
									"bool_mod_found = true\r\nEnd if\r\nNext\r\n"+
									"tmp_string = join(tmp_array, \"$\")\r\n\r\n"+
									"if bool_mod_found=true then\r\n"+
									"bool_mod_orig_" + x.ToString() + "=bool_mod_orig_" + x.ToString() + " & str_Data & vbcrlf\r\n" +
									"str_Data = \"\"\r\n" +
									"bool_mod_string_" + x.ToString()+ "=bool_mod_string_" + x.ToString() + " & tmp_string & vbcrlf\r\nend if\r\n";
								// When the add-subfield option is True, a line with the tag but
								// without that subfield gets $ + code + replacement text appended.
								// It is then stashed the same way as a changed line.
								if (sOverwrite.ToLower()=="true")
								{
									gMod = gMod + "if bool_mod_found=false then\r\n"+
										"tmp_string = tmp_string + \"$\" + str_subfield + \""+
										subMod[2] + "\"\r\n" +
										"bool_mod_orig_" + x.ToString() + "=bool_mod_orig_" + x.ToString() + " & str_Data & vbcrlf\r\n" +
										"str_Data = \"\"\r\n" +
										"bool_mod_string_" + x.ToString()+ "=bool_mod_string_" + x.ToString() + " & tmp_string & vbcrlf\r\nend if\r\n";
								}
								// The 'Marked' comment line is followed by the end if that closes
								// the tag check opened in the subfield section. Both option paths
								// must reach it.
								gMod = gMod + "'Marked'\r\nend if\r\n";
							}
							else
							{
								// Pattern variant of the conditional modify. Only the test that
								// raises bool_mod_x differs from the HAS branch.
								gVars = gVars + "Dim bool_mod_" + x.ToString() + "\r\n";
								gAddDel = gAddDel + "If bool_mod_" + x.ToString() + 
									"=true then\r\n" + "Marc_String = Marc_String & bool_mod_string_"+
									x.ToString() + "\r\nelse\r\nMarc_String = Marc_String & bool_mod_orig_" + x.ToString() + "\r\nend if\r\n" +
									"bool_mod_" + x.ToString() + "=false\r\nbool_mod_string_" + x.ToString() + "=\"\"\r\nbool_mod_orig_" + x.ToString() + "=\"\"\r\n";
								gMod = gMod + "If Left(str_Data, 4)=\"" +
									subArray[0] + "\" then\r\n" +
									"str_Pattern = \"" + subArray[2] + "\"\r\n" +
									"obj_Reg.Pattern = str_Pattern\r\n" +
									"obj_Reg.IgnoreCase=true\r\n" +
									"\r\nbool_matches = false \r\n" +
									"Set Matches = Obj_Reg.Execute(str_Data)\r\n" +
									"For Each Match in Matches   'Check for a match\r\n" +
									"bool_matches = True\r\n" +
									"Exit For\r\n" +
									"Next \r\n" +
									"'==========================================\r\n" +
									"' If there is a match, we set a flag \r\n" +
									"'==========================================\r\n" +
									"if bool_matches=true then\r\n" +
									"bool_mod_" + x.ToString() + "=true\r\n" +
									"end if\r\n" +
									"end if\r\n\r\n'===========================================\r\n' Modify subfields with " +
									subMod[0] + "\r\n'===========================================\r\n\r\n"+
									"str_subfield = Mid(\"" + subMod[0] + "\",5,1)\r\n"+
									"bool_mod_found = false \r\n"+
									"if left(str_Data, 4) = \"" + subMod[0].Substring(0,4) + "\" then\r\n" +
									"tmp_array = split(str_Data, \"$\")\r\n"+
									"for x = 0 to Ubound(tmp_array)\r\n"+
									"if Left(tmp_array(x), 1) = str_subfield then\r\n" +
									"if Instr(tmp_array(x), \"" + subMod[1] +"\")<>0 then\r\n"+
									"tmp_array(x) = Replace(tmp_array(x), \"" + subMod[1] 	+ "\",\"" +
									subMod[2] + "\")\r\nend if\r\n\r\n" +
									"bool_mod_found = true\r\nEnd if\r\nNext\r\n"+
									"tmp_string = join(tmp_array, \"$\")\r\n\r\n"+
									"if bool_mod_found=true then\r\n"+
									"bool_mod_orig_" + x.ToString() + "=bool_mod_orig_" + x.ToString() + " & str_Data & vbcrlf\r\n" +
									"str_Data = \"\"\r\n" +
									"bool_mod_string_" + x.ToString()+ "=bool_mod_string_" + x.ToString() + " & tmp_string & vbcrlf\r\nend if\r\n";
								if (sOverwrite.ToLower()=="true")
								{
									gMod = gMod + "if bool_mod_found=false then\r\n"+
										"tmp_string = tmp_string + \"$\" + str_subfield + \""+
										subMod[2] + "\"\r\n" +
										"bool_mod_orig_" + x.ToString() + "=bool_mod_orig_" + x.ToString() + " & str_Data & vbcrlf\r\n" +
										"str_Data = \"\"\r\n" +
										"bool_mod_string_" + x.ToString()+ "=bool_mod_string_" + x.ToString() + " & tmp_string & vbcrlf\r\nend if\r\n";
								}
								gMod = gMod + "'Marked'\r\nend if\r\n";
							}
						}
						else
						{
							// The unconditional form uses no flag or stash. The line is rewritten
							// in place by assigning tmp_string back to str_Data inside the tag
							// check.
							subMod=StrArray[(int)ePos.enumVal].Split("\t".ToCharArray());
							sOverwrite=StrArray[(int)ePos.enumPresent];
							gMod = gMod + "str_subfield = Mid(\"" + subMod[0] + "\",5,1)\r\n"+
								"bool_mod_found = false \r\n" +
								"if left(str_Data, 4) = \"" + subMod[0].Substring(0,4) + "\" then\r\n"+
								"tmp_array = split(str_Data, \"$\")\r\n"+
								"for x = 0 to Ubound(tmp_array)\r\n"+
								"if Left(tmp_array(x), 1) = str_subfield then\r\n";
							// Empty or blank find text replaces each matching subfield's whole
							// content. With =245a, no find text and New, the piece $aOld becomes
							// $aNew.
							if (subMod.Length > 1 && subMod[1].Trim().Length > 0)
							{
								gMod = gMod + "if Instr(tmp_array(x), \"" + subMod[1] +"\")<>0 then\r\n"+
									"tmp_array(x) = Replace(tmp_array(x), \"" + subMod[1] + "\", \"" +
									subMod[2] + "\")\r\nend if\r\n";
							}
							else
							{
								gMod = gMod + " tmp_array(x) = Left(tmp_array(x), 1) & \"" + subMod[2] + "\"\r\n";
							}
							gMod += "bool_mod_found = true\r\nEnd if\r\nNext\r\ntmp_string = join(tmp_array, \"$\")\r\n";
							// Here the appended subfield goes straight into tmp_string, which is
							// assigned to str_Data just below.
							if (sOverwrite.ToLower()=="true")
							{
								gMod = gMod + "if bool_mod_found=false then\r\n"+
									"tmp_string = tmp_string + \"$\" + str_subfield + \""+
									subMod[2] + "\"\r\n" +
									"end if\r\n";
							}
							gMod = gMod + "str_Data = tmp_string \r\n" +
								"end if\r\n";
						}
							break;
					case eScript.perl:
						if (StrArray[(int)ePos.enumCond].IndexOf("\t")>-1)
						{
							subArray=StrArray[(int)ePos.enumCond].Split("\t".ToCharArray());
							subMod=StrArray[(int)ePos.enumVal].Split("\t".ToCharArray());
							sOverwrite=StrArray[(int)ePos.enumPresent];
							if (subArray[0].StartsWith("=")==false)
							{
								subArray[0]="=" + subArray[0];
							}
							if (subArray[1]=="0")
								//the next few lines is used when no comparative
								//exists
							{
								// Perl flags use 1 for true and -1 for false, throughout the
								// generated code.
								gVars = gVars + "my $bool_mod_" + x.ToString() + "=-1;\r\n";
								gAddDel = gAddDel + "if ($bool_mod_" + x.ToString() + 
									"==1) { \r\n" + "$Marc_String .= $bool_mod_string_"+
									x.ToString() + ";\r\n} else {\r\n$Marc_String .= $bool_mod_orig_" + x.ToString() + ";\r\n}\r\n" +
									"$bool_mod_" + x.ToString() + "=-1;\r\n$bool_mod_string_" + x.ToString() + "='';\r\n$bool_mod_orig_" + x.ToString() + "='';\r\n";
								// substr offset 4 is 0-based, so it takes the same fifth character
								// that Mid(...,5,1) takes in VBScript. split('\$') splits on a
								// literal dollar sign, and \Q...\E makes the find text literal
								// inside s///g, so every occurrence within the subfield is
								// replaced.
								gMod = gMod + "if (substr($str_Data,0, 4) eq '" +
									subArray[0] +"') {\r\n" + 
									"if (index($str_Data, '" + subArray[2] +
									"')>-1) {\r\n$bool_mod_"+ x.ToString()+ 
									"=1;\r\n}\r\n}\r\n\r\n" + 
									"#===========================================\r\n" +
									"# Modify subfields with " +
									subMod[0] +"\r\n#===========================================\r\n\r\n"+
									"$str_subfield = substr('" + subMod[0] + "',4,1);\r\n" +
									"$bool_mod_found = -1; \r\n"+
									"if (substr($str_Data,0, 4) eq '" + subMod[0].Substring(0,4) + "') {\r\n" +
									"@tmp_array = split('\\$', $str_Data);\r\n" +
									"for (my $x = 0; $x <= $#tmp_array; $x++) {\r\n"+
									"if (substr($tmp_array[$x], 0,1) eq $str_subfield) {\r\n" +
									"if (index($tmp_array[$x], '" + subMod[1] +"')>-1) {\r\n"+
									"$str_find = '" + subMod[1] + "';\r\n$str_replace = '" +
									subMod[2] + "';\r\n$tmp_array[$x] =~ s/\\Q$str_find\\E/$str_replace/g;\r\n}\r\n\r\n" +
									"$bool_mod_found = 1;\r\n}\r\n}\r\n" +
									"$tmp_string = join('$', @tmp_array);\r\n\r\n" +
									"if ($bool_mod_found==1) {\r\n$bool_mod_orig_" + x.ToString() + " .= $str_Data . \"\\r\\n\";\r\n$str_Data = '';\r\n"+
									"$bool_mod_string_" + x.ToString()+ " .= " +
									"$tmp_string . \"\\r\\n\";\r\n}\r\n";
							}
							else
							{
								gVars = gVars + "my $bool_mod_" + x.ToString() + "=-1;\r\n";
								gAddDel = gAddDel + "if ($bool_mod_" + x.ToString() + 
									"==1) {\r\n" + "$Marc_String .= $bool_mod_string_"+
									x.ToString() + ";\r\n} else {\r\n$Marc_String .= $bool_mod_orig_" + x.ToString() + ";\r\n}\r\n" +
									"$bool_mod_" + x.ToString() + "=-1;\r\n$bool_mod_string_" + x.ToString() + "='';\r\n$bool_mod_orig_" + x.ToString() + "='';\r\n";
								gMod = gMod + "if (substr($str_Data,0, 4) eq '" +
									subArray[0] + "'){\r\n" +
									"$str_Pattern = '" + subArray[2] +
									"';\r\n$bool_matches = -1;\r\nif ($str_Data =~ /$str_Pattern/i) {\r\n$bool_matches = 1;\r\n}\r\n" +
									"#==========================================\r\n" +
									"# If there is a match, we set a flag \r\n" +
									"#==========================================\r\n" +
									"if ($bool_matches==1) {\r\n$bool_mod_" + x.ToString() +
									"=1;\r\n}\r\n}\r\n\r\n" + 
									"#===========================================\r\n" +
									"# Modify subfields with " +
									subMod[0] +"\r\n#===========================================\r\n\r\n"+
									"$str_subfield = substr('" + subMod[0] + "',4,1);\r\n" +
									"$bool_mod_found = -1; \r\n"+
									"if (substr($str_Data, 0,4) eq '" + subMod[0].Substring(0,4) + "') { \r\n" +
									"@tmp_array = split('\\$', $str_Data);\r\n" +
									"for(my $x = 0; $x <= $#tmp_array; $x++) { \r\n" +
									"if (substr($tmp_array[$x], 0,1) eq $str_subfield) {\r\n" +
									"if (index($tmp_array[$x], '" + subMod[1] +"')>-1) {\r\n"+
									"$str_find = '" + subMod[1] + "';\r\n$str_replace = '" +
									subMod[2] + "';\r\n$tmp_array[$x] =~ s/\\Q$str_find\\E/$str_replace/g;\r\n}\r\n\r\n" +
									"$bool_mod_found = 1;\r\n}\r\n}\r\n" +
									"$tmp_string = join('$', @tmp_array);\r\n\r\n" +
									"if ($bool_mod_found==1) {\r\n$bool_mod_orig_" + x.ToString() + " .= $str_Data . \"\\r\\n\";\r\n$str_Data = '';\r\n" +
									"$bool_mod_string_" + x.ToString()+ " .= $tmp_string . \"\\r\\n\";\r\n}\r\n";

							}
							// In Perl the add-subfield block sits after both condition branches
							// and is shared by them.
							if (sOverwrite.ToLower()=="true")
							{
								gMod = gMod + "if ($bool_mod_found==-1) {\r\n"+
									"$tmp_string = $tmp_string . '$' . $str_subfield . '"+
									subMod[2] + "';\r\n" +
									"$bool_mod_orig_" + x.ToString() + " .= $str_Data . \"\\r\\n\";\r\n" +
									"$str_Data = '';\r\n" +
									"$bool_mod_string_" + x.ToString()+ " .= $tmp_string . \"\\r\\n\";\r\n}\r\n";
							}
							// The #Marked' comment comes before the brace that closes the tag
							// check opened by the subfield code.
							gMod = gMod + "#Marked'\r\n}\r\n";
						}
						else
						{
							subMod=StrArray[(int)ePos.enumVal].Split("\t".ToCharArray());
							sOverwrite=StrArray[(int)ePos.enumPresent];
							// Unconditional Perl form: the line is rewritten in place, as in
							// VBScript, with no flag.
							gMod = gMod + "$str_subfield = substr('" + subMod[0] + "',4,1);\r\n" +
								"$bool_mod_found = -1; \r\n"+
								"if (substr($str_Data,0, 4) eq '" + subMod[0].Substring(0,4) + "') {\r\n" +
								"@tmp_array = split('\\$', $str_Data);\r\n" +
								"for (my $x = 0; $x <= $#tmp_array; $x++ ) {\r\n"+
								"if (substr($tmp_array[$x],0, 1) eq $str_subfield) {\r\n";
							// Whitespace-only find text counts as empty and leads to
							// whole-subfield replacement.
							if (subMod[1].Trim().Length > 0 )
							{
								gMod = gMod + "if (index($tmp_array[$x], '"+ subMod[1]+"')>-1) {\r\n$str_find = '" + subMod[1] + "';\r\n$str_replace = '" +
									subMod[2] + "';\r\n$tmp_array[$x] =~ s/\\Q$str_find\\E/$str_replace/g;\r\n}\r\n";
							}
							else
							{
								gMod = gMod + "$tmp_array[$x] = substr($tmp_array[$x],0, 1) . '" + subMod[2] + 
									"';\r\n";
							}
							gMod += "$bool_mod_found = 1;\r\n}\r\n}\r\n$tmp_string = join('$', "+
								"@tmp_array);\r\n";
							if (sOverwrite.ToLower()=="true")
							{
								gMod = gMod + "if ($bool_mod_found==-1) {\r\n"+
									"$tmp_string = $tmp_string . '$' . $str_subfield . '"+
									subMod[2] + "';\r\n" +
									"}\r\n";
							}
							gMod = gMod + "$str_Data = $tmp_string; \r\n}\r\n";
						}
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Adds the fixed options to the buffers. Its position in gMod matters: prepending puts
		/// code before the user's rules, appending puts it after them.
		/// </summary>
		private void _processAdditional(eScript type)
		{
			switch (type)
			{
				case eScript.vbscript:
					if (ck_III_001.Checked==true)
					{
						// For a =001 line whose three characters after "=001  " are numeric, ocm
						// is inserted. So =001  12345678 becomes =001  ocm12345678.
						gMod = "if Left(str_Data, 4)=\"=001\" then\r\n" +
							"if isnumeric(Mid(str_Data, instr(str_Data, \"=001  \") + "+
							"Len(\"=001  \"), 3)) then\r\n" +
							"tmp_string=\"ocm\" & Mid(str_Data, "+
							"Instr(str_Data, \"=001  \") + Len(\"=001  \"))\r\n" +
							"str_Data = \"=001  \" & tmp_string\r\nend if\r\nend if\r\n\r\n" + gMod;
					}
					if (ck_III_punc.Checked==true)
					{
						// This block is prepended after the 001 code, so it ends up first in gMod.
						// For tags 246, 310, 321, 440 and 76x to 78x, one trailing period is cut
						// from the trimmed line. For 856, only the first $u subfield loses a
						// trailing period.
						gMod = "'================================================\r\n" +
							"' When Exporting records from III, III's read/write\r\n"+
							"' utility appends terminating punctuation to all fields \r\n"+
							"' higher then field 100.  Since this is something that \r\n" +
							"' will primarily affect serials catalogers, I've included\r\n" +
							"' this section which will the punctuation problems\r\n"+
							"'==================================================\r\n\r\n" +
							"if Left(str_Data, 4)=\"=246\" then\r\nif Right(Trim(str_Data), 1)=\".\""+
							" then\r\nstr_Data=Mid(Trim(str_Data), 1, "+
							"Len(Trim(str_Data)) -1)\r\nend if\r\nend if\r\n\r\n" +
							"if Left(str_Data, 4)=\"=310\" then\r\nif Right(Trim(str_Data), 1)=\""+
							".\" then\r\nstr_Data=Mid(Trim(str_Data), 1, "+
							"Len(Trim(str_Data)) -1)\r\nend if\r\nend if\r\n\r\n" +
							"if Left(str_Data, 4)=\"=321\" then\r\nif Right(Trim(str_Data), 1)=\""+
							".\" then\r\nstr_Data=Mid(Trim(str_Data), 1, "+
							"Len(Trim(str_Data)) -1)\r\nend if\r\nend if\r\n\r\n" +
							"if Left(str_Data, 4)=\"=440\" then\r\nif Right(Trim(str_Data), 1)=\""+
							".\" then\r\nstr_Data=Mid(Trim(str_Data), 1, "+
							"Len(Trim(str_Data)) -1)\r\nend if\r\nend if\r\n\r\n" +
							"if Left(str_Data, 3)=\"=76\" or Left(str_Data, 3) = \"=77\" or " +
							"Left(str_Data, 3) = \"=78\" then\r\nif Right(Trim(str_Data), 1)=\"."+
							"\" then\r\nstr_Data=Mid(Trim(str_Data), 1, "+
							"Len(Trim(str_Data)) -1)\r\nend if\r\nend if \r\n\r\n" +
							"if Left(str_Data, 4)=\"=856\" then\r\ntmp_array=split(str_Data, \""+
							"$\")\r\nfor x=0 to Ubound(tmp_array)\r\nif Left(tmp_array(x),1)=\""+
							"u\" then\r\nif Right(tmp_array(x),1)=\".\" then\r\n"+
							"tmp_array(x)=Left(tmp_array(x), Len(tmp_array(x)) -1)\r\n"+
							"end if\r\nExit for\r\nEnd if\r\nNext\r\ntmp_string=join(tmp_array,"+
							" \"$\")\r\nstr_Data = tmp_string\r\nEnd if\r\n\r\n" + gMod;
					}
					if (ck_III_949.Checked==true)
					{
						// str_949 collects the overlay line across the fields of a record. gAddDel
						// emits it once, when it is not blank, and then clears it.
						gVars= gVars + "Dim str_949\r\n";
						gAddDel = gAddDel + "if len(trim(str_949))<>0 then\r\n"+
							"Marc_String = Marc_String & str_949 & vbcrlf \r\nend if\r\nstr_949 = \"\"\r\n";

						// From a =907 line, the code takes nine characters starting just past $a.
						// and the trimmed text of the first $b subfield. Unless that location is
						// multi, it starts or extends str_949 with bn= and ov=; otherwise it uses
						// ov= only. For =998, a six-character $c such as 123456 becomes 34-56-12,
						// and an empty one becomes "  -  -  ". Only an eight-character result adds
						// ct=.
						gMod = gMod +"'==========================================================\r\n" +
							"' When exporting records for modification in III, the \r\n" +
							"' bibliographic number is exported in the 907 field.  \r\n" +
							"' The bibliographic number is probably the best overlay point \r\n" +
							"' when working with a III database.  Moreover, these below \r\n" +
							"' function not only sets the overlay point, but also captures \r\n" +
							"' the catalog date and the bib. location so that this information \r\n" +
							"' can be preserved on overlay.\r\n" +
							"'==================================================================\r\n\r\n" +
							"if Left(str_Data, 4)=\"=907\" then\r\ntmp_array=split(str_Data, \"$\")\r\n"+
							"tmp_string=Mid(str_Data, Instr(str_Data, \"$a.b\") + len(\"$a.\"), 9)\r\n"+
							"for x=0 to Ubound(tmp_array)\r\nif Left(tmp_array(x),1)=\"b\" then\r\n"+
							"tmp_location=Mid(tmp_array(x), 2)\r\ntmp_location=trim(tmp_location)\r\n"+
							"Exit for\r\nend if\r\nNext\r\n'================================================\r\n"+
							"'The reason why we test for the multi location is that it is not\r\n"+
							"'a valid location, at least in the Northfield load tables.\r\n"+
							"'================================================\r\nif tmp_location<>\"multi\" then\r\n"+
							"if Len(trim(str_949))=0 then\r\nstr_949 = \"=949  \\\\$a*recs=b;bn=\" & tmp_location"+
							" & \";ov=.\" & tmp_string & \";\"\r\nelse\r\n"+
							"str_949 = str_949 & \"bn=\" & tmp_location & \";ov=.\" & tmp_string & \";\"\r\n"+
							"end if\r\nelse\r\nif Len(trim(str_949))=0 then\r\n"+
							"str_949 = \"=949  \\\\$a*recs=b;ov=.\" & tmp_string & \";\"\r\n"+
							"else\r\nstr_949 = str_949 & \"ov=.\" & tmp_string & \";\"\r\n"+
							"end if\r\nend if\r\n"+
							"end if\r\n"+
							"if Left(str_Data, 4) = \"=998\" then\r\n"+
							"'==================================\r\n"+
							"'We need to split the field, and then capture the\r\n"+
							"'$c.  The $c is the cat date, which we want to\r\n" +
							"'preserve, but will change on overlay.  Looking\r\n"+
							"'at the $c, we realize that we need to reformat\r\n" +
							"'the data, but not a problem.  Also, we need to\r\n" +
							"'check to make sure str_949 has data.  If not\r\n"+
							"'we must set up the data.\r\n"+
							"'===================================\r\n" +
							"tmp_string=\"\"\r\n"+
							"tmp_array=split(str_Data, \"$\")\r\nfor x=0 to Ubound(tmp_array)\r\n"+
							"if Left(tmp_array(x),1)=\"c\" then\r\ntmp_string=Mid(tmp_array(x), 2)\r\n"+
							"tmp_string=trim(tmp_string)\r\nif len(tmp_string) = 6 then\r\n"+
							"tmp_string = Mid(tmp_string, 3, 2) & \"-\" & Right(tmp_string, 2) & \"-\" & Left(tmp_string, 2)\r\n"+
							"elseif len(tmp_string) = 0 then\r\n"+
							"tmp_string = \"  -  -  \"\r\n"+
							"end if\r\nExit for\r\nend if\r\nNext\r\n"+
							"if len(trim(str_949))=0 and len(tmp_string) = 8 then\r\n"+
							"str_949 = \"=949  \\\\$a*recs=b;ct=\" & tmp_string & \";\"\r\n"+
							"elseif len(tmp_string) = 8 then\r\n"+
							"str_949 = str_949 & \"ct=\" & tmp_string & \";\"\r\n"+
							"end if\r\n"+
							"end if\r\n";
					}
					if (ck_III_9xx.Checked==true)
					{
						// This is appended after the 949 block. That way, 907 and 998 lines, which
						// also start with =9, are read for the overlay before they are blanked.
						gMod = gMod + "if Left(str_Data, 2)=\"=9\" then\r\nstr_Data = \"\"\r\nend if\r\n";
					}
					if (ck_III_sort.Checked==true)
					{
						// SortListL and CJoin are called but not defined in this text, so the
						// VBScript template must supply them. Sorting is appended last, so the
						// added and 949 lines are sorted too.
						gAddDel = gAddDel + "tmp_array = Split(Marc_String, vbcrlf)\r\nCall SortListL(tmp_array, "+
							"Ubound(tmp_array))\r\nMarc_String = CJoin(tmp_array, vbcrlf)\r\n";
					}
					break;
				case eScript.perl:
					if (ck_III_001.Checked==true)
					{
						// &IsNumeric is called as a sub that the Perl template has to define. The
						// logic matches the VBScript 001 block.
						gMod = "if (substr($str_Data, 0, 4) eq \"=001\") {\r\nif (" +
							"&IsNumeric(substr($str_Data, index($str_Data, \"=001  \") + "+
							"length(\"=001  \"), 3))) {\r\n" +
							"$tmp_string=\"ocm\" . substr($str_Data, index($str_Data," +
							" \"=001  \") + length(\"=001  \"));\r\n" +
							"$str_Data = \"=001  \" . $tmp_string;\r\n}\r\n}\r\n\r\n" + gMod;
					}
					if (ck_III_punc.Checked==true)
					{
						// The Perl version hands each listed field, and every $u of 856, to
						// &rtrim, a sub the template has to define.
						gMod = "#================================================\r\n" +
							"# When Exporting records from III, III's read/write\r\n"+
							"# utility appends terminating punctuation to all fields \r\n"+
							"# higher then field 100.  Since this is something that \r\n" +
							"# will primarily affect serials catalogers, I've included\r\n" +
							"# this section which will the punctuation problems\r\n"+
							"#==================================================\r\n\r\n" +
							"if (substr($str_Data,0, 4) eq \"=246\") {\r\n" +
							"$str_Data=&rtrim($str_Data);\r\n}\r\n\r\n" +
							"if (substr($str_Data,0, 4) eq \"=310\") {\r\n" +
							"$str_Data=&rtrim($str_Data);\r\n}" +
							"\r\n\r\n" +
							"if (substr($str_Data, 0, 4) eq \"=321\") { \r\n" +
							"$str_Data=&rtrim($str_Data);\r\n}" +
							"\r\n\r\n" +
							"if (substr($str_Data, 0, 4) eq \"=440\") { \r\n" +
							"$str_Data=&rtrim($str_Data);\r\n}" +
							"\r\n\r\n" +
							"if (substr($str_Data,0, 3) eq \"=76\" | " +
							"substr($str_Data, 0, 3) eq  \"=77\" | " +
							" substr($str_Data,0, 3) eq  \"=78\") {\r\n" +
							"$str_Data=&rtrim($str_Data);\r\n} \r\n\r\n" +
							"if (substr($str_Data,0, 4) eq \"=856\") { \r\n" +
							"@tmp_array=split('\\$', $str_Data);\r\n"+
							"for (my $x=0; $x <= $#tmp_array; $x++) {\r\n" +
							"if (substr($tmp_array[$x],0,1) eq \"u\") { \r\n"+
							"$tmp_array[$x]=&rtrim($tmp_array[$x]);\r\n}\r\n}\r\n" +
							"$tmp_string=join('$', @tmp_array);\r\n$str_Data = $tmp_string;\r\n}\r\n\r\n" + gMod;
					}
					if (ck_III_949.Checked==true)
					{
						gVars= gVars + "my $str_949='';\r\n";
						gAddDel = gAddDel + "if (length(&trim($str_949))!=0) { \r\n" +
							"$Marc_String .= $str_949 . \"\\r\\n\";\r\n}\r\n$str_949 = '';\r\n";
						// Eight backslashes in this C# text become four in the Perl source and two
						// in the value. That matches the two that the VBScript literal holds.
						gMod = gMod + "#==========================================================\r\n" +
							"# When exporting records for modification in III, the \r\n" +
							"# bibliographic number is exported in the 907 field.  \r\n" +
							"# The bibliographic number is probably the best overlay point \r\n" +
							"# when working with a III database.  Moreover, these below \r\n" +
							"# function not only sets the overlay point, but also captures \r\n" +
							"# the catalog date and the bib. location so that this information \r\n" +
							"# can be preserved on overlay.\r\n" +
							"#==================================================================\r\n\r\n" +
							"if (substr($str_Data, 0, 4) eq \"=907\")  { \r\n" +
							"@tmp_array=split('\\$', $str_Data);\r\n" +
							"$tmp_string=substr($str_Data, index($str_Data," +
							" '$a.b') + length('$a.'), 9);\r\n"+
							"for (my $x=0; $x<=$#tmp_array; $x++) {\r\n" +
							"if (substr($tmp_array[$x],0, 1) eq 'b') { \r\n" +
							"$tmp_location=substr($tmp_array[$x], 1);\r\n" +
							"$tmp_location=&trim($tmp_location);\r\n" +
							"last;\r\n}\r\n}\r\n" +
							"#================================================\r\n"+
							"#The reason why we test for the multi location is that it is not\r\n"+
							"#a valid location, at least in the Northfield load tables.\r\n"+
							"#================================================\r\n"+
							"if ($tmp_location ne \"multi\") {\r\n"+
							"if (length(&trim($str_949))==0) {\r\n$str_949 = '=949  \\\\\\\\$a*recs=b;bn=' " +
							". $tmp_location . ';ov=.' . $tmp_string . ';';\r\n"+
							"} else {\r\n$str_949 = $str_949 . \"bn=\" . $tmp_location . \";ov=.\" . $tmp_string . " +
							"\";\";\r\n}\r\n} else {\r\nif (length(&trim($str_949))==0) { \r\n"+
							"$str_949 = '=949  \\\\\\\\$a*recs=b;ov=.' . " +
							"$tmp_string . ';';\r\n" +
							"} else {\r\n$str_949 = $str_949 . " +
							"\"ov=.\" . $tmp_string . \";\";\r\n}\r\n}\r\n"+
							"}\r\nif (substr($str_Data,0, 4) eq \"=998\") {\r\n" +
							"#==================================\r\n"+
							"#We need to split the field, and then capture the\r\n"+
							"#$c.  The $c is the cat date, which we want to\r\n" +
							"#preserve, but will change on overlay.  Looking\r\n"+
							"#at the $c, we realize that we need to reformat\r\n" +
							"#the data, but not a problem.  Also, we need to\r\n" +
							"#check to make sure str_949 has data.  If not\r\n"+
							"#we must set up the data.\r\n"+
							"#===================================\r\n" +
							"$tmp_string='';\r\n@tmp_array=split('\\$', $str_Data);\r\n"+
							"for (my $x=0; $x<=$#tmp_array; $x++) {\r\n" +
							"if (substr($tmp_array[$x],0, 1) eq 'c') {\r\n$tmp_string=&trim(substr($tmp_array[$x], 1));\r\n" +
							"if (length($tmp_string) == 6) {\r\n" +
							"$tmp_string = substr($tmp_string, 2, 2) . '-' . substr($tmp_string, 4, 2) . '-' . substr($tmp_string, 0, 2);\r\n" +
							"} elsif (length($tmp_string) == 0) {\r\n$tmp_string = '  -  -  ';\r\n}\r\nlast;\r\n}\r\n}\r\n" +
							"if (length(&trim($str_949))==0 &&  length($tmp_string)==8) { \r\n"+
							"$str_949 = '=949  \\\\\\\\$a*recs=b;ct=' . $tmp_string . ';';\r\n"+
							"} elsif (length($tmp_string) == 8) { \r\n$str_949 = $str_949 . \"ct=\" . $tmp_string . \";\";"+
							"\r\n}\r\n}\r\n";
					}
					if (ck_III_9xx.Checked)
					{
						// Appended after the 949 block for the same reason as in the VBScript
						// case.
						gMod = gMod + "if (substr($str_Data,0, 2) eq \"=9\") { \r\n$str_Data = '';\r\n}\r\n";
					}
					if (ck_III_sort.Checked==true)
					{
						// Each line is keyed by the three characters after '=', with LDR keyed as
						// empty. Ties fall back to the original index, so the order among equal
						// tags is kept. For example, lines =245, =LDR and =100 come out as LDR,
						// 100, 245.
						gAddDel = gAddDel + "@tmp_array = split(\"\\r\\n\", $Marc_String);\r\n"+
							"@tmp_keys = map { substr($_, 1, 3) eq 'LDR' ? '' : substr($_, 1, 3) } @tmp_array;\r\n" +
							"@out = @tmp_array[sort { $tmp_keys[$a] cmp $tmp_keys[$b] || $a <=> $b } 0..$#tmp_array];\r\n" +
							"$Marc_String = join(\"\\r\\n\", @out);\r\n";
					}
					break;
				default:
					break;
				
			}
		}

		private void cmd_Open_Click(object sender, System.EventArgs e)
		{
			string strFilename="";
			OD.DefaultExt=".vbs";
			OD.Filter="VBscript .vbs|*.vbs|PERL Scripts .pl|*.pl|All Files *.*|*.*";
			OD.InitialDirectory=Application.StartupPath;

			if (OD.ShowDialog()==DialogResult.OK && OD.FileName!="")
			{
				strFilename=OD.FileName;
			}
			else
			{
				return;
			}

			string Buffer="";
			// Nothing is cleared first. Entries are appended to what the lists already hold, and
			// options are only ever turned on, never off.
			StreamReader SR = new StreamReader(strFilename);
			while (SR.Peek() > -1) 
			{
				Buffer=SR.ReadLine();
				if (Buffer.Trim().Length > 0)
				{
					// Searching from index 1 skips the comment character. Substring(5) then drops
					// that character and the four-character marker, so 'ADD:<entry> gives <entry>.
					// The else-if chain means each line fills at most one list or box.
					if (Buffer.IndexOf("ADD:", 1) > -1)
					{
						lst_add_param.Items.Add(Buffer.Substring(5));
					} 
					else if (Buffer.IndexOf("MOD:", 1) > -1)
					{
						// A MOD line whose entry begins with ADD goes to neither list.
						if (Buffer.Substring(5).StartsWith("ADD") == false)
						{
							lst_mod_param.Items.Add(Buffer.Substring(5));
						}
					} 
					else if (Buffer.IndexOf("III:", 1) > -1)
					{
						// The option is ticked when true appears anywhere on the marker line.
						if (Buffer.IndexOf("true") > -1)
						{
							ck_III_001.Checked=true;
						}
					} 
					else if (Buffer.IndexOf("PUNCT:", 1) > -1)
					{
						if (Buffer.IndexOf("true") > -1)
						{
							ck_III_punc.Checked=true;
						}
					} 
					else if (Buffer.IndexOf("949:", 1) > -1)
					{
						if (Buffer.IndexOf("true") > -1)
						{
							ck_III_949.Checked=true;
						}
					} 
					else if (Buffer.IndexOf("9xx:", 1) > -1)
					{
						if (Buffer.IndexOf("true") > -1)
						{
							ck_III_9xx.Checked=true;
						}
					}
					else if (Buffer.IndexOf("SORT:", 1) > -1)
					{
						if (Buffer.IndexOf("true") > -1)
						{
							ck_III_sort.Checked=true;
						}
					}
				}				
			}
			SR.Close();
		}

		private void mnuadd_mod_Click(object sender, System.EventArgs e)
		{
		
		}

		private void lst_add_param_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void mnuDelete_mod_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Positions inside a split entry. enumPresent exists only in MOD entries.
		/// </summary>
		private enum ePos:int {enumMod=0, enumCond, enumVal, enumPresent}
		/// <summary>
		/// Picks the dialect for every generator switch. cmdsave_Click chooses perl for a .pl name
		/// and vbscript otherwise.
		/// </summary>
		private enum eScript:int {vbscript, perl, python}

        /// <summary>
        /// Per-field processing code, substituted for &lt;#MOD FIELD#&gt;. Unlike the other
        /// buffers, it is both prepended to and appended to.
        /// </summary>
        private string gMod;
        string gslash;

        /// <summary>
        /// Joins the language folder under UserDataPath with the given file name.
        /// </summary>
        public string LangPath(string sfile)
        {
            return UserDataPath() + "language" + gslash + sfile;
        }

        /// <summary>
        /// Path of config.xml in the same configs folder that cmdsave_Click reads templates from.
        /// </summary>
        public string XMLPath()
        {
            return UserDataPath() + "configs" + gslash + "config.xml";
        }


        public string UserDataPath()
        {
            string sAppData;
            sAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            // A folder without a trailing separator gets \marcedit\ appended, so ...\Roaming
            // becomes ...\Roaming\marcedit\. A path that already ends in a separator is kept as it
            // is.
            if (sAppData.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
                sAppData += Path.DirectorySeparatorChar + "marcedit" + Path.DirectorySeparatorChar;

            // If that folder does not exist, the shadow folder under the program folder is used
            // instead. The fallback's own existence is not checked.
            if (!(Directory.Exists(sAppData)))
                sAppData = AppPath() + "shadow" + Path.DirectorySeparatorChar;

            return sAppData;
        }

        public string AppPath()
        {
            string sCurr = Application.StartupPath;
            // Ensures exactly one trailing separator, so callers can append names directly.
            if (!(sCurr.EndsWith(gslash)))
            {
                sCurr += gslash;
            }
            return sCurr;
        }
	}
}
