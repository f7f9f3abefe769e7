// Пространства имен, которые только называются в строках using клиента (типов в них нет)

namespace Gui.Support
{
}

namespace ValmeVan.Domain.DTO
{
}

namespace ValmeVan.Domain.Entities.Helpers
{
}

namespace ValmeVan.Domain.Entities.Validation
{
}

namespace ValmeVan.Domain.Enums
{
}

namespace ValmeVan.Domain.Exports
{
}

namespace ValmeVan.Domain.Exports.UchExport
{
}

namespace ValmeVan.Domain.Extensions
{
}

namespace ValmeVan.Domain.Extensions.Dafaults
{
}

namespace ValmeVan.Domain.Extensions.Wrappers
{
}

namespace ValmeVan.Domain.Filters
{
}

namespace ValmeVan.Domain.GuiModels
{
}

namespace ValmeVan.Domain.GuiModels.UchetOrg
{
}

namespace ValmeVan.Domain.Helpers.Xml
{
}

namespace ValmeVan.Domain.InputOutput
{
}

namespace ValmeVan.Domain.Misc
{
}

namespace ValmeVan.Domain.Models.ForSerialize
{
}

namespace ValmeVan.Domain.Models.MigrationModels
{
}

namespace ValmeVan.Domain.Models.Otchetnost
{
}

namespace ValmeVan.Domain.Other
{
}

namespace ValmeVan.Domain.ReportEntities
{
}

namespace ValmeVan.Domain.Repository.Impl
{
}

namespace ValmeVan.Domain.Repository.PgsqlRepositories
{
}

namespace ValmeVan.Domain.Services.Contracts
{
}

namespace ValmeVan.Domain.Services.Library
{
}

namespace ValmeVan.Domain.Services.ProgramConfiguration
{
}

namespace ValmeVan.Domain.Services.Reports
{
}

namespace ValmeVan.Domain.Services.Services
{
}

namespace ValmeVan.Domain.Times
{
}

namespace ValmeVan.Domain.Utils
{
}

namespace ValmeVan.Domain.Validation
{
}

namespace ValmeVan.Domain.Validation.Entities
{
}

namespace ValmeVan.Presentation.Classes
{
}

namespace ValmeVan.Presentation.Classes.Collections
{
}

namespace ValmeVan.Presentation.Common.Attributes
{
}

namespace ValmeVan.Presentation.Controls.DataGridService
{
}

namespace ValmeVan.Presentation.DataContextCommands
{
}

namespace ValmeVan.Presentation.ExportInterficece
{
}

namespace ValmeVan.Presentation.Infrastructure.Utils
{
}

namespace ValmeVan.Presentation.Messages
{
}

namespace ValmeVan.Presentation.Resources.Lists
{
}

namespace ValmeVan.Presentation.Resources.Tooltips
{
}

namespace ValmeVan.Presentation.SelectableRepositories
{
}

namespace ValmeVan.Presentation.Services.Contracts
{
}

namespace ValmeVan.Presentation.Services.Messages
{
}

namespace ValmeVan.Presentation.Services.Printing
{
}

namespace ValmeVan.Presentation.Services.RapidTest
{
}

namespace ValmeVan.Presentation.Services.Tabs
{
}

namespace ValmeVan.Presentation.UtilitesCommon
{
}

namespace ValmeVan.Presentation.View.Editors
{
}

namespace ValmeVan.Presentation.View.Editors.Documents
{
}

namespace ValmeVan.Presentation.ViewModel.Details.Errors
{
}

namespace ValmeVan.Presentation.ViewModel.Dictionaries
{
}

namespace ValmeVan.Presentation.ViewModel.Dicts.Base
{
}

namespace ValmeVan.Presentation.ViewModel.Document
{
}

namespace ValmeVan.Presentation.ViewModel.Documents
{
}

namespace ValmeVan.Presentation.ViewModel.Editors.DocumentGroups
{
}

namespace ValmeVan.Presentation.ViewModel.Filter
{
}

namespace ValmeVan.Presentation.ViewModel.Grouping
{
}

namespace ValmeVan.Presentation.ViewModel.Links.FindForm
{
}

namespace ValmeVan.Presentation.ViewModel.Messages
{
}

namespace ValmeVan.Presentation.ViewModel.NamedDataItems
{
}

namespace ValmeVan.Presentation.ViewModel.Report
{
}

namespace ValmeVan.Presentation.ViewModel.Reports
{
}

namespace ValmeVan.Presentation.ViewModel.Send
{
}

namespace ValmeVan.Presentation.ViewModel.ViewSections2
{
}

namespace ValmeVan.Presentation.ViewModel.Windows
{
}

namespace ValmeVan.Presentation.Views.Document
{
}

namespace ValmeVan.Resources
{
}

// Пространства имен из строк using клиента вне ValmeVan (типов в них клиент не берет)

namespace atd_dkNorm
{
}

namespace Ninject.Parameters
{
}
