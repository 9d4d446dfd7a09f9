using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	/// <summary>
	/// Диалог ввода значения фильтра: отбор членов иерархии, период или дата
	/// </summary>
	class FilterEditors : Form
	{
		/// <summary>
		/// Сколько членов иерархии запрашивается у сервера за один раз
		/// </summary>
		private const int c_PageSize = 500;

		internal readonly TreeView treeMembers;
		internal readonly DateTimePicker pickerStart;
		internal readonly DateTimePicker pickerEnd;
		private readonly SmartServiceAgent p_ServiceAgent;
		private readonly Cube.Hierarchy p_Hier;
		private readonly HierFilter p_HierFilter;

		/// <summary>
		/// Уникальные имена отмеченных членов, в том числе еще не загруженных с сервера
		/// </summary>
		private readonly List<string> p_Checked = new List<string>();

		internal FilterEditors(SmartServiceAgent serviceAgent, Cube.Hierarchy hier, FilterValue filterValue, UserInfo userInfo)
		{
			p_ServiceAgent = serviceAgent;
			p_Hier = hier;
			this.Text = hier.Caption;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;

			int top = 12;
			if (hier.FilterType == Cube.HierFilterType.Hierarchy)
			{
				p_HierFilter = filterValue as HierFilter;
				if (p_HierFilter != null)
					foreach (HierFilter.Member member in p_HierFilter.Members)
						p_Checked.Add(member.UniqueName);
				treeMembers = new TreeView();
				treeMembers.CheckBoxes = true;
				treeMembers.SetBounds(12, top, 376, 380);
				treeMembers.BeforeExpand += new TreeViewCancelEventHandler(this.treeMembers_BeforeExpand);
				treeMembers.AfterCheck += new TreeViewEventHandler(this.treeMembers_AfterCheck);
				this.Controls.Add(treeMembers);
				top += 388;
			}
			else
			{
				if (userInfo != null && userInfo.Demo)
				{
					Label labelDemo = new Label();
					labelDemo.Text = Messages.DemoModeAvailablePeriod(userInfo.DemoStart, userInfo.DemoEnd);
					labelDemo.SetBounds(12, top, 376, 20);
					this.Controls.Add(labelDemo);
					top += 28;
				}
				PeriodFilter period = filterValue as PeriodFilter;
				DateFilter date = filterValue as DateFilter;
				if (hier.FilterType == Cube.HierFilterType.DatePeriod)
				{
					pickerStart = AddPicker("С:", period != null ? period.StartDate : DateTime.Today, userInfo, ref top);
					pickerEnd = AddPicker("По:", period != null ? period.EndDate : DateTime.Today, userInfo, ref top);
				}
				else
					pickerStart = AddPicker("Дата:", date != null ? date.Date : DateTime.Today, userInfo, ref top);
			}

			Button buttonOk = new Button();
			buttonOk.Text = "OK";
			buttonOk.SetBounds(232, top + 4, 75, 23);
			buttonOk.Click += new EventHandler(this.buttonOk_Click);
			Button buttonCancel = new Button();
			buttonCancel.Text = "Отмена";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(313, top + 4, 75, 23);
			this.Controls.Add(buttonOk);
			this.Controls.Add(buttonCancel);
			this.AcceptButton = buttonOk;
			this.CancelButton = buttonCancel;
			this.ClientSize = new Size(400, top + 39);
		}

		/// <summary>
		/// Добавить поле ввода даты; демо-пользователю доступны только даты его периода
		/// </summary>
		private DateTimePicker AddPicker(string caption, DateTime value, UserInfo userInfo, ref int top)
		{
			Label label = new Label();
			label.Text = caption;
			label.SetBounds(12, top + 3, 60, 20);
			DateTimePicker picker = new DateTimePicker();
			picker.Format = DateTimePickerFormat.Short;
			picker.SetBounds(80, top, 150, 23);
			if (userInfo != null && userInfo.Demo)
			{
				picker.MinDate = userInfo.DemoStart.Date;
				picker.MaxDate = userInfo.DemoEnd.Date;
				value = value < picker.MinDate ? picker.MinDate : value > picker.MaxDate ? picker.MaxDate : value;
			}
			picker.Value = value.Date;
			this.Controls.Add(label);
			this.Controls.Add(picker);
			top += 31;
			return picker;
		}

		/// <summary>
		/// Добавить в дерево члены иерархии, полученные от сервера; их потомки загружаются при
		/// раскрытии узла
		/// </summary>
		internal void AddMembers(TreeNodeCollection nodes, CubeMember[] members)
		{
			foreach (CubeMember member in members)
			{
				TreeNode node = nodes.Add(member.Caption);
				node.Tag = member;
				node.Checked = p_Checked.Contains(member.UniqueName);
				node.Nodes.Add(new TreeNode());
			}
		}

		/// <summary>
		/// Загрузить с сервера члены иерархии, дочерние для parent (null - верхний уровень)
		/// </summary>
		private void LoadMembers(TreeNodeCollection nodes, CubeMember parent)
		{
			using (new WaitCursor())
			{
				ISmart service = p_ServiceAgent.StartSession();
				try
				{
					CubeMember[] members;
					int start = 0;
					do
					{
						members = service.GetMembers(p_Hier.ParentDim.ParentCube.Name, p_Hier.UniqueName, parent, start, c_PageSize);
						AddMembers(nodes, members);
						start += members.Length;
					}
					while (members.Length == c_PageSize);
				}
				finally
				{
					p_ServiceAgent.EndSession();
				}
			}
		}

		/// <summary>
		/// Введенное значение фильтра
		/// </summary>
		internal FilterValue Value
		{
			get
			{
				switch (p_Hier.FilterType)
				{
					case Cube.HierFilterType.Hierarchy:
						HierFilter filter = new HierFilter(false);
						foreach (string uName in p_Checked)
						{
							// A member that stays checked keeps the nested filter it had.
							HierFilter.Member old = p_HierFilter != null ? p_HierFilter.Members.Find(uName) : null;
							filter.Members.Add(uName, old != null ? old.ChildFilter : null);
						}
						return filter;
					case Cube.HierFilterType.DatePeriod:
						return new PeriodFilter(pickerStart.Value.Date, pickerEnd.Value.Date);
					default:
						return new DateFilter(pickerStart.Value.Date);
				}
			}
		}

		/// <summary>
		/// Проверить введенное значение
		/// </summary>
		/// <returns>
		/// Сообщение об ошибке, или null, если ошибок нет
		/// </returns>
		internal string CheckValue()
		{
			if (pickerEnd != null && pickerEnd.Value.Date < pickerStart.Value.Date)
				return Messages.EndDateBeforeStartDate;
			return null;
		}

		private void treeMembers_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// The one empty child is a placeholder until the node's own children are loaded.
			if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
			{
				e.Node.Nodes.Clear();
				LoadMembers(e.Node.Nodes, (CubeMember)e.Node.Tag);
			}
		}

		private void treeMembers_AfterCheck(object sender, TreeViewEventArgs e)
		{
			string uName = ((CubeMember)e.Node.Tag).UniqueName;
			if (!e.Node.Checked)
				p_Checked.Remove(uName);
			else if (!p_Checked.Contains(uName))
				p_Checked.Add(uName);
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			string error = CheckValue();
			if (error != null)
			{
				Messages.ShowError(this, error);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Ввести значение фильтра по иерархии
		/// </summary>
		/// <param name="filterValue">Текущее значение (null - не задано); при вводе заменяется новым</param>
		/// <returns>
		/// true - если значение введено, false - если ввод отменен
		/// </returns>
		internal static bool ExecuteDlg(IWin32Window owner, SmartServiceAgent serviceAgent, Cube.Hierarchy hier, ref FilterValue filterValue, UserInfo userInfo)
		{
			using (FilterEditors form = new FilterEditors(serviceAgent, hier, filterValue, userInfo))
			{
				if (form.treeMembers != null)
					form.LoadMembers(form.treeMembers.Nodes, null);
				if (form.ShowDialog(owner) != DialogResult.OK)
					return false;
				filterValue = form.Value;
				return true;
			}
		}
	}
}
