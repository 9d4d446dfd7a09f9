/*
 * Holds the Russian user-facing texts as constants, builds the texts that need values, and wraps
 * MessageBox to show them. Errors appear with a warning icon and information with an information
 * icon, each with a single OK button; both default the caption to the product name. MDGridView
 * uses TooManyColumns with ShowInfo when it caps its columns.
 */
using System;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
	{
	class Messages
		{
		public const string CantConnectToServer = "Не удалось подключиться к серверу";
		public const string CantDownloadUpdate = "Не удалось скачать обновление программы";
		/// <summary>
		/// The embedded newline splits the message box text over two lines.
		/// </summary>
		public const string CantWriteFile = "Файл недоступен для записи.\nВозможно, заблокирован другим приложением";
		public const string CommunicationFault = "Ошибка соединения";
		public const string EndDateBeforeStartDate = "Дата окончания не может быть меньше даты начала";
		public const string HierarchyNotFound = "Иерархия с таким именем не найдена";
		public const string InstallUpdateToContinue = "Для продолжения работы с программой необходимо установить обновление. Запустить установку?";
		public const string NoMeasureInReport = "Добавьте хотя бы один показатель в отчет";
		public const string NoServerName = "Нужно указать адрес сервера";
		public const string NoUserName = "Нужно указать имя пользователя";
		public const string NoProxyAddress = "Должен быть указан адрес прокси сервера";
		public const string NoProxyPort = "Должен быть указан порт прокси сервера";
		public const string NoReportTitle = "Нужно указать название отчета";
		public const string OnlyStaticReports = "Изменение отчётов доступно в полнофункциональной версии";
		public const string PublicReportTitle = "Отчеты Оринекс";
		public const string ReportTitleExists = "Отчет с таким названием уже есть";
		public const string ServiceFault = "Ошибка сервиса СМАРТ";
		public const string StatusCancelling = "Отмена...";
		public const string StatusDownloading = "Загрузка...";
		public const string StatusPreparingReport = "Подготовка отчета...";
		public const string StatusUnpacking = "Распаковка...";
		public const string TimeOutExpired = "Превышено допустимое время ожидания ответа от сервера";
		public const string UnsavedReport = "Сохранить измененный отчет?";

		/// <summary>
		/// Shows only the major and minor parts of the version; build and revision are dropped.
		/// </summary>
		public static string AboutFormVersion(Version ver)
			{
			return String.Format("Версия {0}.{1} (для компании Оринекс)", ver.Major, ver.Minor);
			}

		public static string DeleteReportQuery(string repTitle)
			{
			return String.Format("Удалить отчет {0} ?", repTitle);
			}

		/// <summary>
		/// Dates use the current culture's short date format.
		/// </summary>
		public static string DemoModeAvailablePeriod(DateTime dateStart, DateTime dateEnd)
			{
			return String.Format("Вам доступен период с {0} по {1}",
								 dateStart.ToShortDateString(),
								 dateEnd.ToShortDateString());
			}

		/// <summary>
		/// Bytes become megabytes by dividing by 1024 twice in decimal, shown with one decimal
		/// place in the current culture: 5242880 of 10485760 bytes gives 5.0 and 10.0.
		/// </summary>
		public static string DownloadProgress(long downloaded, long total)
			{
			return String.Format("Загружено {0:N1}МБ из {1:N1}МБ", downloaded / 1024m / 1024, total / 1024m / 1024);
			}

		/// <summary>
		/// The flag picks the axis word: true for rows, false for columns; the next two methods use
		/// it the same way.
		/// </summary>
		public static string HierarchyAlreadyOnTheAxis(bool rows)
			{
			return "Иерархия уже добавлена на ось " + (rows ? "строк" : "столбцов");
			}

		public static string LevelAlreadyOnTheAxis(bool rows)
			{
			return "Уровни этой иерархии уже добавлены на ось " + (rows ? "строк" : "столбцов");
			}

		public static string MeasuresAlreadyOnTheAxis(bool rows)
			{
			return "Показатели уже добавлены на ось " + (rows ? "строк" : "столбцов");
			}

		/// <summary>
		/// Shows three version parts, where AboutFormVersion shows two.
		/// </summary>
		public static string NewVersionAvailable(AppVersion ver)
			{
			return String.Format("Загружена новая версия программы - {0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
			}

		public static string ReportCubeNotFound(string cubeName)
			{
			return String.Format("Отчет основан на кубе {0}, чье описание не найдено в базе данных", cubeName);
			}

		/// <summary>
		/// The cap is inserted as the number of columns shown.
		/// </summary>
		public static string TooManyColumns(int max)
			{
			return String.Format("В отчёте слишком много столбцов!\nПоказаны первые {0}.", max);
			}

		/// <summary>
		/// The caption defaults to the product name.
		/// </summary>
		public static void ShowError(IWin32Window owner, string Text)
			{
			ShowError(owner, Text, Application.ProductName);
			}

		public static void ShowError(IWin32Window owner, string Text, string Caption)
			{
			MessageBox.Show(owner, Text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

		/// <summary>
		/// Same as ShowError but with the information icon.
		/// </summary>
		public static void ShowInfo(IWin32Window owner, string Text)
			{
			ShowInfo(owner, Text, Application.ProductName);
			}

		public static void ShowInfo(IWin32Window owner, string Text, string Caption)
			{
			MessageBox.Show(owner, Text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
