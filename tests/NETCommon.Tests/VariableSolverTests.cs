/*
 * Checks that VariableSolver expands %NAME% tokens from standard, folder and caller-set variables,
 * and how it treats unknown variables.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using NETCommon.Variables;
using Xunit;

namespace NETCommon.Tests
{
	public class VariableSolverTests
	{
		[Fact]
		public void SolverFillsStandardFolderAndOwnVariables()
		{
			VariableSolver solver = new VariableSolver(true, true);
			solver.SetVariables(new NameValueCollection { { "NAME", "a/b" } });
			Assert.Equal(Environment.UserName + "|" + Path.GetTempPath() + "|a/b", solver.Solve("%NTUSER%|%TEMP_FOLDER%|%NAME%"));
			Assert.True(File.Exists(Path.Combine(solver["PROCESS_FOLDER"], "NETCommon.dll")));
			// The "/" in NAME becomes "_", while the temp folder value is left as it is.
			Assert.Equal(Path.GetTempPath() + "|a_b", solver.Solve("%TEMP_FOLDER%|%NAME%", "_", true));
			Assert.Equal("a/b", solver.Solve("%NAME%", "_", false));
			Assert.Equal("a/b/", solver.Solve("%NAME%/", true, "_", false));

			VariableSolver.SolveToEmpty = new[] { "NAME", "GONE" };
			try
			{
				// GONE is listed and has no value, so it becomes empty. OTHER is not listed and
				// stays as text.
				Assert.Equal("a/b||%OTHER%", solver.Solve("%NAME%|%GONE%|%OTHER%"));
			}
			finally
			{
				VariableSolver.SolveToEmpty = null;
			}
			// %X% is replaced, and the unpaired %Y is left.
			Assert.Equal("a-b%Y", VariableSolver.ReplaceMissingVariables("a%X%b%Y", "-"));
		}
	}
}
