using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

namespace NETCommon.Variables
{
	/// <summary>
	/// Definition of a solver for variable macros.
	/// </summary>
	public class VariableSolver
	{
		/// <summary>
		/// Keys are matched case-insensitively by the collection, but Solve builds the search token
		/// from the stored key, so template case must match it.
		/// </summary>
		private NameValueCollection vars;
		private string varEncloseBegin = "%";
		private string varEncloseEnd = "%";

    private Dictionary<string, string> dictFolders = new Dictionary<string, string>();

		/// <summary>
		/// Creates a new instance of VariableSolver class.
		/// Standard variables are not added.
		/// Use the other constructors to add standard variables.
		/// </summary>
		public VariableSolver()
		{
			vars = new NameValueCollection();
		}

    /// <summary>
    /// Format comes from the AppDomain "DateFormat" data slot when set; any failure reading it
    /// keeps "yyyy/MM/dd". Invariant culture keeps separators fixed, e.g. 2024-03-05 gives
    /// "2024/03/05".
    /// </summary>
    public string FormatDate(DateTime date)
    {
      string sFormat = "yyyy/MM/dd";
      try
      {
        object o = AppDomain.CurrentDomain.GetData("DateFormat");
        if (o != null)
        {
          sFormat = o.ToString();
        }
      }
      catch
      {
      }
      return date.ToString(sFormat, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Same scheme as FormatDate with the "TimeFormat" slot and "HH:mm:ss" default, e.g. 14:05:09.
    /// </summary>
    public string FormatTime(DateTime time)
    {
      string sFormat = "HH:mm:ss";
      try
      {
        object o = AppDomain.CurrentDomain.GetData("TimeFormat");
        if (o != null)
        {
          sFormat = o.ToString();
        }
      }
      catch
      {
      }
      return time.ToString(sFormat, System.Globalization.CultureInfo.InvariantCulture);
    }

		/// <summary>
		/// Creates a new instance of VariableSolver class.
		/// </summary>
		/// <param name="addStandardVariables">True if standard variables must be added.</param>
		public VariableSolver(bool addStandardVariables)
			: this()
		{
			if (addStandardVariables)
			{
				vars.Add("WSNAME", System.Environment.MachineName);
				vars.Add("NTUSER", System.Environment.UserName);
        DateTime dt = DateTime.Now;
				vars.Add("DATE", FormatDate(dt));
				vars.Add("TIME", FormatTime(dt));
			}
		}

    /// <summary>
    /// Creates a new instance of VariableSolver class.
    /// </summary>
    /// <param name="addStandardVariables">True if standard variables must be added.</param>
    /// <param name="addStandardFolderVariables">True if standard folder variables must be added.</param>
    public VariableSolver(bool addStandardVariables, bool addStandardFolderVariables)
      : this(addStandardVariables)
    {
      if (addStandardFolderVariables)
      {
        // Folder keys are also kept in dictFolders so Solve can leave path separators intact when
        // replacing invalid file name characters.
        dictFolders["PROCESS_FOLDER"] = this["PROCESS_FOLDER"] = Shell.Folders.GetCurrentProcessFolder();
        dictFolders["USER_APPDATA_FOLDER"] = this["USER_APPDATA_FOLDER"] = Shell.Folders.GetAppDataFolder();
        dictFolders["COMMON_APPDATA_FOLDER"] = this["COMMON_APPDATA_FOLDER"] = Shell.Folders.GetCommonAppDataFolder();
        dictFolders["MYDOCUMENTS_FOLDER"] = this["MYDOCUMENTS_FOLDER"] = Shell.Folders.GetMyDocumentsFolder();
        dictFolders["DESKTOP_FOLDER"] = this["DESKTOP_FOLDER"] = Shell.Folders.GetDesktopFolder();
        dictFolders["MAYCOMPUTER_FOLDER"] = this["MAYCOMPUTER_FOLDER"] = Shell.Folders.GetMyComputerFolder();
        dictFolders["TEMP_FOLDER"] = this["TEMP_FOLDER"] = Shell.Folders.GetTempFolder();
        dictFolders["PROGRAM_FILES_FOLDER"] = this["PROGRAM_FILES_FOLDER"] = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
      }
    }

    /// <summary>
    /// Replace variables contained in template string with a specified string.
    /// </summary>
    /// <param name="template">Template string.</param>
    /// <param name="with">Replacement string.</param>
    /// <returns>The template string with variables replaced with the specified string.</returns>
    public static string ReplaceMissingVariables(string template, string with)
    {
      // Strips every %...% pair, known or not, and only with '%' delimiters, not the instance
      // ones. An unpaired trailing '%' is left as is. Example: "a%X%b%Y" becomes "a" + with +
      // "b%Y".
      int openingVarIndex = -1;
      int closingVarIndex = -1;

      while (true)
      {
        openingVarIndex = template.IndexOf('%');
        if (openingVarIndex < 0)
        {
          break;
        }
        closingVarIndex = template.IndexOf('%', openingVarIndex + 1);
        if (closingVarIndex < 0)
        {
          break;
        }
        template = template.Substring(0, openingVarIndex) + with + template.Substring(closingVarIndex + 1);
      }
      return template;
    }

    /// <summary>
    /// Replacement of invalid characters, when asked for, runs with isFileName true.
    /// </summary>
    public string Solve(string template, string replaceWith, bool replaceInvalidFileNameChars)
    {
      return Solve(template, replaceInvalidFileNameChars, replaceWith, true);
    }

    public string Solve(string template, bool replaceInvalidFileNameChars, string replacement, bool isFileName)
    {
      // DATE and TIME are refreshed on every call so templates see the current moment, even if the
      // instance was built earlier.
      DateTime dt = DateTime.Now;
      this["DATE"] = FormatDate(dt);
			this["TIME"] = FormatTime(dt);
			string s = template;
			foreach (string varKey in vars.AllKeys)
			{
        string varValue = vars[varKey];
        if (replaceInvalidFileNameChars)
        {
          // Folder variables are cleaned with isFileName false so their separators survive; other
          // values are cleaned as file names.
          varValue = Shell.FileName.ReplaceNotAllowed(varValue, replacement, (dictFolders.ContainsKey(varKey.ToUpper())) ? false : isFileName);
        }
				s = s.Replace(varEncloseBegin + varKey + varEncloseEnd, varValue);
			}
      // Names in SolveToEmpty are removed after known variables have been replaced, so a variable
      // with a value wins over an empty one.
      if (SolveToEmpty != null && SolveToEmpty.Length > 0)
      {
        foreach (string varKey in SolveToEmpty)
        {
          s = s.Replace(varEncloseBegin + varKey + varEncloseEnd, "");
        }
      }
			return s;
		}

		/// <summary>
		/// Replaces all variable macros contained in the input string.
		/// </summary>
		/// <param name="template">Input string containing one or more variable macros.</param>
		/// <returns>Solved string, where all variable macros have been substituted with the associated values.</returns>
		public string Solve(string template)
		{
      return Solve(template, false, "", true);
		}

		/// <summary>
		/// Init or update a variable value.
		/// </summary>
		/// <param name="name">Variable name.</param>
		/// <param name="value">Variable value.</param>
		public void SetVariable(string name, string value)
		{
			vars.Set(name, value);
		}

		/// <summary>
		/// Gets or sets a variable value.
		/// </summary>
		/// <param name="name">Variable name.</param>
		/// <returns>Variable value.</returns>
		public string this[string name]
		{
			get
			{
				return vars[name];
			}
			set
			{
				SetVariable(name, value);
			}
		}

		/// <summary>
		/// Returns the live collection; changes made through it affect later Solve calls.
		/// </summary>
		public NameValueCollection NameValues
		{
			get
			{
				return vars;
			}
		}

		public void SetVariables(NameValueCollection variables)
		{
				foreach (string varKey in variables.AllKeys)
				{
					SetVariable(varKey, variables[varKey]);
				}
		}

    /// <summary>
    /// Static, so it is shared by every solver in the process.
    /// </summary>
    public static string[] SolveToEmpty
    {
      get;
      set;
    }

  }
}
