/*
 * Tests the WinForms dialogs without a user. Some tests build a form, set its controls (reachable
 * here as fields), and read the outcome back through properties such as Params or Value, or
 * through check methods that return a message or null. Tests that call a static ExecuteDlg first
 * pass Modal.OnShown an action that presses one of the form's buttons, then check ExecuteDlg's
 * bool result and the ref arguments it wrote back. The cases cover the connection settings, the
 * date, period and member filter editors, and the title rules of the two save-report dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velrotra.Smart.WinForms;
using Xunit;

namespace Velrotra.Smart.Tests
{
	public class DialogTests
	{
		[Fact]
		public void ConnectionChecksAndPasswordHash()
		{
			// Every field that CheckParams looks at is filled here, so the first call returns
			// null. Each case after it reassigns cp from valid before blanking a single field, so
			// each expected message comes from that one field.
			var proxy = new ProxySettings(ProxyType.Custom, "proxy.local", 3128, "pu", "pp");
			var valid = new ConnectParams("user", "OLDHASH", "smart.local", 8080, true, proxy);
			Assert.Null(ConnectToService.CheckParams(valid));
			var cp = valid;
			cp.ServerName = "";
			Assert.Equal(Messages.NoServerName, ConnectToService.CheckParams(cp));
			cp = valid;
			cp.Login = "";
			Assert.Equal(Messages.NoUserName, ConnectToService.CheckParams(cp));
			cp = valid;
			cp.ProxySett.Address = "";
			Assert.Equal(Messages.NoProxyAddress, ConnectToService.CheckParams(cp));
			// With the address already blank, switching from a custom proxy to the IE proxy makes
			// the check pass again, so the proxy address is only demanded for ProxyType.Custom.
			cp.ProxySett.Type = ProxyType.IE;
			Assert.Null(ConnectToService.CheckParams(cp));
			cp = valid;
			// A port of 0 is refused with its own message, separate from the blank-address one.
			cp.ProxySett.Port = 0;
			Assert.Equal(Messages.NoProxyPort, ConnectToService.CheckParams(cp));

			// A form built from valid must give the same ConnectParams back through Params before
			// anything is typed.
			using (var form = new ConnectToService(valid))
			{
				Assert.Equal(valid, form.Params);
				// Typing a password replaces the stored OLDHASH with the MD5 hash of the typed
				// text, not the text itself. The server name comes back trimmed of its spaces, and
				// choosing no proxy sets ProxyType.None and disables the address box.
				form.textPassword.Text = "secret";
				form.textServer.Text = " other.local ";
				form.radioNoProxy.Checked = true;
				var entered = form.Params;
				Assert.Equal(GlobalFunctions.CalculateMD5Hash("secret"), entered.PwdHash);
				Assert.Equal("other.local", entered.ServerName);
				Assert.Equal(ProxyType.None, entered.ProxySett.Type);
				Assert.False(form.textProxyAddress.Enabled);
			}
		}

		/// <summary>
		/// Builds a hierarchy that belongs to a one-cube dimension. Its FilterType is the only
		/// thing the tests vary, and it decides which editor FilterEditors shows: date pickers for
		/// Date and DatePeriod, the member tree for Hierarchy.
		/// </summary>
		static Cube.Hierarchy Hierarchy(Cube.HierFilterType type)
		{
			var dim = new Cube.Dimension(new Cube { Name = "Продажи" });
			return new Cube.Hierarchy(dim) { UniqueName = "[Регион]", Caption = "Регион", FilterType = type };
		}

		[Fact]
		public void PeriodEditorRefusesEndBeforeStart()
		{
			// No owner, no old value and a non-demo user, so the pickers are not limited. An end
			// one day before the start is refused, while equal dates are accepted and give a
			// one-day PeriodFilter.
			using (var form = new FilterEditors(null, Hierarchy(Cube.HierFilterType.DatePeriod), null, new UserInfo()))
			{
				form.pickerStart.Value = new DateTime(2020, 5, 1);
				form.pickerEnd.Value = new DateTime(2020, 4, 30);
				Assert.Equal(Messages.EndDateBeforeStartDate, form.CheckValue());
				form.pickerEnd.Value = new DateTime(2020, 5, 1);
				Assert.Null(form.CheckValue());
				var period = (PeriodFilter)form.Value;
				Assert.Equal(new DateTime(2020, 5, 1), period.StartDate);
				Assert.Equal(new DateTime(2020, 5, 1), period.EndDate);
			}
		}

		[Fact]
		public void DemoUserDatesStayInsideTheDemoPeriod()
		{
			// The stored period, 2019-03-01 to 2021-03-01, runs past both ends of the 2020 demo
			// period. The pickers are bounded by DemoStart and DemoEnd, Value comes back clipped
			// to 2020-01-01 and 2020-12-31, and a label states the available period.
			var demo = new UserInfo { Demo = true, DemoStart = new DateTime(2020, 1, 1), DemoEnd = new DateTime(2020, 12, 31) };
			using (var form = new FilterEditors(null, Hierarchy(Cube.HierFilterType.DatePeriod),
				new PeriodFilter(new DateTime(2019, 3, 1), new DateTime(2021, 3, 1)), demo))
			{
				Assert.Equal(demo.DemoStart, form.pickerStart.MinDate);
				Assert.Equal(demo.DemoEnd, form.pickerEnd.MaxDate);
				var period = (PeriodFilter)form.Value;
				Assert.Equal(demo.DemoStart, period.StartDate);
				Assert.Equal(demo.DemoEnd, period.EndDate);
				Assert.Contains(form.Controls.OfType<Label>(), l => l.Text == Messages.DemoModeAvailablePeriod(demo.DemoStart, demo.DemoEnd));
			}
			// For a single date, 2022-01-01 lies after DemoEnd, so Value gives DemoEnd
			// (2020-12-31).
			using (var form = new FilterEditors(null, Hierarchy(Cube.HierFilterType.Date), new DateFilter(new DateTime(2022, 1, 1)), demo))
			{
				Assert.Equal(demo.DemoStart, form.pickerStart.MinDate);
				Assert.Equal(demo.DemoEnd, ((DateFilter)form.Value).Date);
			}
		}

		[Fact]
		public void DateEditorOpensAndGivesTheDate()
		{
			FilterValue value = new DateFilter(new DateTime(2021, 3, 15));
			// Accepting returns true and writes the unchanged date back through the ref value.
			Modal.OnShown<FilterEditors>(form => form.AcceptButton.PerformClick());
			Assert.True(FilterEditors.ExecuteDlg(null, null, Hierarchy(Cube.HierFilterType.Date), ref value, null));
			Assert.Equal(new DateTime(2021, 3, 15), ((DateFilter)value).Date);

			// Cancelling returns false and leaves value as the DateFilter it was, even though this
			// hierarchy asks for a period.
			Modal.OnShown<FilterEditors>(form => form.CancelButton.PerformClick());
			Assert.False(FilterEditors.ExecuteDlg(null, null, Hierarchy(Cube.HierFilterType.DatePeriod), ref value, null));
			Assert.IsType<DateFilter>(value);
		}

		[Fact]
		public void CheckedMembersGiveAHierFilter()
		{
			// The old filter holds Юг and a grandchild under Север, but not Север itself.
			var old = new HierFilter(false);
			old.Members.Add("[Регион].[Юг]");
			old.Members.Add("[Регион].[Север].[Мурманск]");
			using (var form = new FilterEditors(null, Hierarchy(Cube.HierFilterType.Hierarchy), old, null))
			{
				// Only the three top members are loaded, so of them only Юг comes up checked.
				form.AddMembers(form.treeMembers.Nodes, new[] { "Север", "Юг", "Запад" }
					.Select(n => new CubeMember { UniqueName = "[Регион].[" + n + "]", Caption = n, LevelNum = 1 }).ToArray());
				Assert.Equal(new[] { false, true, false }, form.treeMembers.Nodes.Cast<TreeNode>().Select(n => n.Checked));
				// Unchecking Юг and checking Запад gives a non-excluding filter with members in
				// this order: the unloaded Мурманск from the old filter, which is kept, then
				// Запад. Юг is dropped.
				form.treeMembers.Nodes[1].Checked = false;
				form.treeMembers.Nodes[2].Checked = true;
				var filter = (HierFilter)form.Value;
				Assert.False(filter.Excluding);
				Assert.Equal(new[] { "[Регион].[Север].[Мурманск]", "[Регион].[Запад]" }, filter.Members.Select(m => m.UniqueName));
			}
		}

		/// <summary>
		/// One public report and one personal report, since Public is not set on the second.
		/// </summary>
		static readonly List<ReportInfo> Reports = new List<ReportInfo> {
			new ReportInfo { Id = 1, Title = "Продажи", Public = true },
			new ReportInfo { Id = 2, Title = "Мой отчет" },
		};

		[Fact]
		public void PublicReportTitleMustBeNewAndNotEmpty()
		{
			// A public save must use a new title. The report's own current title is refused, and
			// so is a title taken by a personal report.
			using (var form = new SavePubReport(Reports, "Продажи"))
			{
				Assert.Equal(Messages.NoReportTitle, form.CheckTitle(""));
				Assert.Equal(Messages.ReportTitleExists, form.CheckTitle("Продажи"));
				Assert.Equal(Messages.ReportTitleExists, form.CheckTitle("Мой отчет"));
				Assert.Null(form.CheckTitle("Продажи за год"));
			}
			string title = "Продажи";
			// The typed title has spaces around it, and the ref title comes back trimmed.
			Modal.OnShown<SavePubReport>(form => { form.textTitle.Text = " Продажи за год "; form.buttonOk.PerformClick(); });
			Assert.True(SavePubReport.ExecuteDlg(null, Reports, ref title));
			Assert.Equal("Продажи за год", title);
		}

		[Fact]
		public void PersonalReportOverwritesUnderItsOwnTitle()
		{
			// A personal report may be saved under its own title, but not under the public
			// report's title.
			using (var form = new SaveUsrReport(Reports, "Мой отчет"))
			{
				Assert.Null(form.CheckTitle("Мой отчет"));
				Assert.Equal(Messages.ReportTitleExists, form.CheckTitle("Продажи"));
				Assert.Equal(Messages.NoReportTitle, form.CheckTitle(""));
			}
			// invalidTitle comes back false when the title stays "Мой отчет" and true after it
			// changes to a new one, whatever value it held before the call.
			string title = "Мой отчет";
			bool invalidTitle = true;
			Modal.OnShown<SaveUsrReport>(form => form.buttonOk.PerformClick());
			Assert.True(SaveUsrReport.ExecuteDlg(null, Reports, ref title, ref invalidTitle));
			Assert.False(invalidTitle);
			Assert.Equal("Мой отчет", title);

			Modal.OnShown<SaveUsrReport>(form => { form.textTitle.Text = "Мой новый отчет"; form.buttonOk.PerformClick(); });
			Assert.True(SaveUsrReport.ExecuteDlg(null, Reports, ref title, ref invalidTitle));
			Assert.True(invalidTitle);
			Assert.Equal("Мой новый отчет", title);
		}
	}
}
