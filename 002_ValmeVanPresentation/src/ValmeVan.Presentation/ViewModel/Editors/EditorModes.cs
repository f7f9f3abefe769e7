namespace ValmeVan.Presentation.ViewModel.Editors
{
    // Режимы редактора (EditorBaseViewModel.Mode): 0 - новая запись, 1 - копия записи.
    // Редакторы сравнивают Mode с режимом новой записи под разными именами.

    public static class ModeEditorEnum
    {
        public const int Add = 0;
    }

    public static class ModeParam
    {
        public const int Normal = 0;
    }

    public static class ViewMode
    {
        public const int ChildAdd = 0;
    }

    public static class SelectEntityWindowModes
    {
        public const int Creation = 0;
    }

    public static class EntitiesViewModelModes
    {
        public const int EmployeeMode = 0;
    }

    public static class DocsTableTypes
    {
        public const int Bellator = 0;
    }

    public static class Consts
    {
        public static class EditModes
        {
            public const int Full = 0;
        }
    }
}
