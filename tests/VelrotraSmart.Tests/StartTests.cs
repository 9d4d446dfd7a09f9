/*
 * Tests three parts of the client in turn: saving and reloading the connection settings, the main
 * form's version label and the About dialog it opens, and how the report editor places cube
 * hierarchies on the row axis. ClientConfig keeps its settings in a static field, so the config
 * test clears that field between steps, and it restores the user's real config file afterwards.
 * The report test reaches the editor's private fields and methods through the reflection helpers
 * Call and Field.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Velrotra.Smart.WinForms;
using Xunit;

namespace Velrotra.Smart.Tests
{
	public class StartTests
	{
		static void ResetClientConfig()
		{
			// Clearing the static field means the next ConnParams read cannot reuse a value held
			// from an earlier test or step.
			typeof(ClientConfig).GetField("p_ConnParams", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		[Fact]
		public void ClientConfigIsReadBackFromItsFile()
		{
			string fileName = Path.Combine(AppPaths.AppDataPath, "ClientConfig.xml");
			// Keeps any real config on disk so that the finally block can put it back.
			string saved = File.Exists(fileName) ? File.ReadAllText(fileName) : null;
			try
			{
				File.Delete(fileName);
				ResetClientConfig();
				var defaults = ClientConfig.ConnParams;
				// Comparing the values as arrays reports every wrong default in one failure.
				Assert.Equal(new object[] { "", "", 80, false, ProxyType.None }, new object[] { defaults.Login, defaults.ServerName, defaults.ServerPort, defaults.UseSSL, defaults.ProxySett.Type });

				var cp = new ConnectParams("user", GlobalFunctions.CalculateMD5Hash("secret"), "smart.local", 8443, true,
					new ProxySettings(ProxyType.Custom, "proxy.local", 3128, "pu", "pp"));
				ClientConfig.ConnParams = cp;
				ClientConfig.SaveConf();
				ResetClientConfig();
				Assert.Equal(cp, ClientConfig.ConnParams);
				Assert.DoesNotContain("secret", File.ReadAllText(fileName));
			}
			finally
			{
				if (saved != null)
					File.WriteAllText(fileName, saved);
				else
					File.Delete(fileName);
				// Cleared again so that later tests read the restored file, not this test's
				// values.
				ResetClientConfig();
			}
		}

		[Fact]
		public void MainFormStartsAndItsVersionOpensAboutForm()
		{
			using (var form = new MainForm())
			{
				Assert.NotNull(form.Icon);
				// Single throws unless there is exactly one container and one status strip in its
				// bottom panel.
				var strip = form.Controls.OfType<ToolStripContainer>().Single().BottomToolStripPanel.Controls.OfType<StatusStrip>().Single();
				Version ver = typeof(MainForm).Assembly.GetName().Version;
				Assert.Equal(string.Format("Версия {0}.{1}.{2}", ver.Major, ver.Minor, ver.Build), strip.Items[0].Text);

				string text = null;
				// This must be registered before the click. The click can open AboutForm modally
				// and not return until it closes, so the Idle handler, run by the dialog's loop,
				// reads the label and closes the form.
				Modal.OnShown<AboutForm>(about => { text = about.labelVersion.Text; about.AcceptButton.PerformClick(); });
				strip.Items[0].PerformClick();
				// The About form shows only two parts, so 2.3.5 gives "2.3" here.
				Assert.Equal(string.Format("Версия {0}.{1} (для компании Оринекс)", ver.Major, ver.Minor), text);
			}
		}

		static object Call(object target, string method, params object[] args)
		{
			// GetMethod returns null for an unknown name, which ends in a NullReferenceException.
			// Exceptions thrown by the method come back wrapped in a TargetInvocationException.
			return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
		}

		static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		[Fact]
		public void ReportEditorPutsHierarchiesOnTheAxisByTheirKind()
		{
			// Builds a cube with one measure and three hierarchies: an attribute hierarchy with an
			// All level, a parent-child hierarchy, and a hidden one that has a filter in the
			// report.
			var cube = new Cube { Name = "Продажи" };
			new Cube.Measure(cube) { UniqueName = "[Measures].[Сумма]", Caption = "Сумма" };
			var dim = new Cube.Dimension(cube) { UniqueName = "[Год]", Caption = "Год" };
			var attr = new Cube.Hierarchy(dim) { UniqueName = "[Год].[Год]", Caption = "Годы", HierType = Cube.HierType.AttrHierarchy };
			new Cube.Level(attr) { UniqueName = "[Год].[Год].[(All)]", LevelAll = true };
			new Cube.Level(attr) { UniqueName = "[Год].[Год].[Год]", Caption = "Год", LevelNum = 1 };
			var org = new Cube.Hierarchy(new Cube.Dimension(cube) { UniqueName = "[Орг]", Caption = "Организация" })
				{ UniqueName = "[Орг].[Подчинение]", Caption = "Подчинение", HierType = Cube.HierType.ParentChildHierarchy };
			new Cube.Level(org) { UniqueName = "[Орг].[Подчинение].[Уровень]", LevelNum = 1 };
			new Cube.Hierarchy(new Cube.Dimension(cube) { UniqueName = "[Склад]", Caption = "Склад" })
				{ UniqueName = "[Склад].[Склад]", Caption = "Склад", HierType = Cube.HierType.AttrHierarchy, Hidden = true };
			var report = new MDReport { CubeName = "Продажи", Title = "Отчет" };
			report.ColAxis.Add(new MDReport.AxisMeasure("[Measures].[Сумма]"));
			report.Filters.Add(new MDReport.Filter("[Склад].[Склад]"));

			using (var form = new RepBuilder(new UserInfo()))
			{
				Assert.All(form.Controls.Find("pictureRows", true).Concat(form.Controls.Find("pictureFilters", true)),
					p => Assert.NotNull(((PictureBox)p).Image));
				// The cube is put straight into the form's private field before FillControls
				// builds the tree.
				typeof(RepBuilder).GetField("p_Cube", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, cube);
				Call(form, "FillControls", report, null);
				var tree = Field<TreeView>(form, "treeViewCube");
				// Hierarchy nodes sit one level below the top nodes and are matched to their
				// hierarchy by reference through Tag.
				var orgNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Tag == org);
				var attrNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Tag == attr);
				Assert.Empty(orgNode.Nodes);
				// The All level is not listed, so only the "[Год].[Год].[Год]" level appears.
				Assert.Single(attrNode.Nodes);
				var rows = Field<ListBox>(form, "listBoxRows");
				Assert.True((bool)Call(form, "AddNodeToAxis", orgNode, rows));
				Assert.True((bool)Call(form, "AddNodeToAxis", attrNode, rows));
				// A filter on a hidden hierarchy has no node in the tree, and is removed all the same.
				var filters = Field<ListBox>(form, "listBoxFilters");
				filters.SelectedIndex = 0;
				Field<ToolStripMenuItem>(form, "menuItemFilterRemove").PerformClick();
				Assert.Empty(filters.Items);
				var filterSet = new FilterValueSet();
				// ModifyReport writes the form's axes and filters back into the report, which the
				// checks below inspect.
				Call(form, "ModifyReport", report, filterSet);
			}
			// A parent-child hierarchy is added as an attribute under its own name, and an
			// attribute hierarchy is added as its level.
			Assert.IsType<MDReport.AxisAttribute>(report.RowAxis[0]);
			Assert.Equal("[Орг].[Подчинение]", report.RowAxis[0].UniqueName);
			Assert.IsType<MDReport.AxisHierLevel>(report.RowAxis[1]);
			Assert.Equal("[Год].[Год].[Год]", report.RowAxis[1].UniqueName);
			Assert.Equal(2, report.RowAxis.Count);
			Assert.Empty(report.Filters);
		}
	}
}
