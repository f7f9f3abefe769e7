using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Services.NouServices;

namespace ValmeVan.Presentation.ViewModel.Editors
{
	/// <summary>
	/// Редактирование документов: расписание выбранного НОУ
	/// </summary>
	public partial class EditDocumentsViewModel : EditorBaseViewModel<mgo_doc>
	{
		/// <summary>
		/// Свободные места в расписании выбранного в документе НОУ на показываемый месяц (для заявки на ПП)
		/// </summary>
		public List<ExamScheduleData> SchedulesFromNou
		{
			get
			{
				var result = new List<ExamScheduleData>();
				if (CurrentEntity != null && CurrentEntity.UidNou.HasValue && CurrentEntity.UidNou.Value != Guid.Empty)
				{
					var dateFrom = new DateTime(_curYear, _curMonth, 1);
					try
					{
						result = new ChopBookingService().GetFreeSchedule(CurrentEntity.ParentUid, CurrentEntity.UidNou.Value, dateFrom, dateFrom.AddMonths(1).AddDays(-1));
					}
					catch
					{
					}
				}
				return result;
			}
		}
	}

	/// <summary>
	/// Типы документов (mgo_doc.tipdoc, словарь 7003), для которых подсказка "кем выдан" уточняется по коду/серии
	/// </summary>
	public enum eTypeDocuments
	{
		Паспорт = 1,
		Мед_карта = 40,
		Свидетельство = 68
	}
}
