/*
 * Drives the client edit dialog. SetData attaches an mgo_clients entity, stores its original
 * surname, first name, patronymic and birthday in fk, ik, ok and checkedDate, and derives length
 * bounds from those originals. Every property change raised by the entity recounts how many of the
 * four fields differ from their originals. For the three name fields, it also rolls back an edit
 * that leaves a name more than one character shorter than its original. ConfirmCommand is enabled
 * only while the required fields are filled and at most two fields differ; it then passes the
 * entity and that count to ClientsFacade.ChangeClient and closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;

namespace ValmeVan.Presentation.ViewModel
{
    public class EditClientViewModel:ScalableViewModel
    {
        private readonly ClientsFacade _facade;

        /// <summary>
        /// Length bounds set by SetData from the original values: each Max is the original length
        /// plus one and each Min is the original length minus one. ClientEdit_PropertyChanged
        /// enforces only the Min values.
        /// </summary>
        public const string MaxFPropertyName = "MaxF";
        private int _maxF = 0;
        public const string MaxIPropertyName = "MaxI";
        private int _maxI = 0;
        public const string MaxOPropertyName = "MaxO";
        private int _maxO = 0;

        public const string MinFPropertyName = "MinF";
        private int _minF = 0;
        public const string MinIPropertyName = "MinI";
        private int _minI = 0;
        public const string MinOPropertyName = "MinO";
        private int _minO = 0;

 
        public const string ClientEditPropertyName = "ClientEdit";
        private mgo_clients _clientEdit;

        public const string CountChangedFieldsPropertyName = "CountChangedFields";
        /// <summary>
        /// Counts how many of the four tracked fields currently differ from their stored originals.
        /// SetData and GetCountChangedFields recompute it from zero each time.
        /// </summary>
        private int _countChangedFields = 0;

        /// <summary>
        /// The constants fPropertyName, iPropertyName and oPropertyName are also matched against
        /// the entity's change events in ClientEdit_PropertyChanged, so their text must stay equal
        /// to the mgo_clients property names.
        /// </summary>
        public const string fPropertyName = "f";
        private string _f = "";
        public string f
        {
            get { return this._f; }
            set
            {
                if (this._f == value)
                {
                    return;
                }

                var oldValue = f;
                this._f = value;

                this.RaisePropertyChanged(fPropertyName);
            }
        }

        public const string iPropertyName = "i";
        private string _i = "";
        public string i
        {
            get { return this._i; }
            set
            {
                if (this._i == value)
                {
                    return;
                }

                var oldValue = i;
                this._i = value;

                this.RaisePropertyChanged(iPropertyName);
            }
        }

        public const string oPropertyName = "o";
        private string _o = "";
        public string o
        {
            get { return this._o; }
            set
            {
                if (this._o == value)
                {
                    return;
                }

                var oldValue = o;
                this._o = value;

                this.RaisePropertyChanged(oPropertyName);
            }
        }

        public const string BirthdayPropertyName = "Birthday";
        private DateTime _birthday;

        public int MaxF
        {
            get { return this._maxF; }
            set
            {
                if (this._maxF == value)
                {
                    return;
                }

                var oldValue = this._maxF;
                this._maxF = value;

                // Update bindings, no broadcast
                this.RaisePropertyChanged(MaxFPropertyName);
            }
        }
        public int MaxI
        {
            get { return this._maxI; }
            set
            {
                if (this._maxI == value)
                {
                    return;
                }

                var oldValue = this._maxI;
                this._maxI = value;

                this.RaisePropertyChanged(MaxIPropertyName);
            }
        }
        public int MaxO
        {
            get { return this._maxO; }
            set
            {
                if (this._maxO == value)
                {
                    return;
                }

                var oldValue = this._maxO;
                this._maxO = value;

                this.RaisePropertyChanged(MaxOPropertyName);
            }
        }
        public int MinF
        {
            get { return this._minF; }
            set
            {
                if (this._minF == value)
                {
                    return;
                }

                var oldValue = this._minF;
                this._minF = value;

                this.RaisePropertyChanged(MinFPropertyName);
            }
        }
        public int MinI
        {
            get { return this._minI; }
            set
            {
                if (this._minI == value)
                {
                    return;
                }

                var oldValue = this._minI;
                this._minI = value;

                this.RaisePropertyChanged(MinIPropertyName);
            }
        }
        public int MinO
        {
            get { return this._minO; }
            set
            {
                if (this._minO == value)
                {
                    return;
                }

                var oldValue = this._minO;
                this._minO = value;

                this.RaisePropertyChanged(MinOPropertyName);
            }
        }
        public mgo_clients ClientEdit
        {
            get { return _clientEdit; }
            set
            {
                if (_clientEdit == value)
                {
                    return;
                }

                var oldValue = _clientEdit;
                _clientEdit = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(ClientEditPropertyName);
            }
        }
        public int CountChangedFields {
            get { return _countChangedFields; }
            set
            {
                if (_countChangedFields == value)
                {
                    return;
                }

                var oldValue = _countChangedFields;
                _countChangedFields = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(CountChangedFieldsPropertyName);
            }
        }

        public DateTime Birthday
        {
            get { return this._birthday; }
            set
            {
                if (this._birthday == value)
                {
                    return;
                }

                var oldValue = this._birthday;
                this._birthday = value;

                // Update bindings, no broadcast
                this.RaisePropertyChanged(BirthdayPropertyName);
            }
        }
        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }

        public EditClientViewModel(ClientsFacade facade)
        {
            _facade = facade;
            CancelCommand = new RelayCommand(()=>
            {
                ((App)System.Windows.Application.Current).WndManager.CloseCurrentActiveDialog();
            });
            // Passes the current changed-field count along with the entity; the CanSaveСhanges
            // predicate keeps this from running while more than two fields differ.
            ConfirmCommand = new RelayCommand(() =>
            {
                _facade.ChangeClient(ClientEdit, CountChangedFields);
                ((App)System.Windows.Application.Current).WndManager.CloseCurrentActiveDialog();
            }, CanSaveСhanges);
            RefreshScaleFactor();
        }

        /// <summary>
        /// Runs for each property change raised by the attached entity. It recounts changed fields
        /// first, then applies the deletion limit only to the name field that changed.
        /// </summary>
        private void ClientEdit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetCountChangedFields();

            #region Если удаляем больше одного символа, Фамилия
            if (e.PropertyName == fPropertyName)
            {
                // Example: a 6-letter original surname gives MinF 5. Deleting one letter leaves 5
                // and is accepted. Deleting two leaves 4, which shows the message and restores the
                // whole original from fk, discarding any other edits to that field.
                if (ClientEdit.f.Length < MinF)
                {
                    ((App)System.Windows.Application.Current).WndManager.ShowInfoMessage("Удалять можно не более 1 символа");
                    ClientEdit.f = ClientEdit.fk;
                }
            }
            #endregion
            #region Если удаляем больше одного символа, Имя
            if (e.PropertyName == iPropertyName)
            {
                if (ClientEdit.i.Length < MinI)
                {
                    ((App)System.Windows.Application.Current).WndManager.ShowInfoMessage("Удалять можно не более 1 символа");
                    ClientEdit.i = ClientEdit.ik;
                }
            }
            #endregion
            #region Если удаляем больше одного символа, Отчество
            if (e.PropertyName == oPropertyName)
            {
                // With no original patronymic MinO is -1, so this check never fires.
                if (ClientEdit.o.Length < MinO)
                {
                    ((App)System.Windows.Application.Current).WndManager.ShowInfoMessage("Удалять можно не более 1 символа");
                    ClientEdit.o = ClientEdit.ok;
                }
            }
            #endregion
        }

        /// <summary>
        /// Returns false while no entity is attached, because the null-conditional yields null and
        /// IsNullOrEmpty is then true. It also returns false when the surname or first name is
        /// empty, or when the birthday's text form is empty.
        /// </summary>
        private bool CanSaveСhanges()
        {
            if (string.IsNullOrEmpty(ClientEdit?.f)) return false;
            if (string.IsNullOrEmpty(ClientEdit?.i)) return false;
            if (string.IsNullOrEmpty(ClientEdit?.birthday.ToString())) return false;

            // Example: changing surname and birthday gives 2 and saving is allowed; also changing
            // the first name gives 3 and the command is disabled.
            return CountChangedFields <= 2;
        }
   
        /// <summary>
        /// Each IsChanged check compares a current value with the original stored by SetData; with
        /// no entity attached both sides are null, so the result is false.
        /// </summary>
        private bool IsChangedF()
        {
           return ClientEdit?.f != ClientEdit?.fk;
        }
        private bool IsChangedI()
        {
            return ClientEdit?.i != ClientEdit?.ik;
        }
        private bool IsChangedO()
        {
            return ClientEdit?.o != ClientEdit?.ok;
        }
        private bool IsChangedBirthday()
        {
            return ClientEdit?.birthday != ClientEdit?.checkedDate;
        }

        /// <summary>
        /// Attaches the entity, subscribes to its change events, then computes the changed-field
        /// count and the length bounds.
        /// </summary>
        public void SetData(mgo_clients client)
        {
            ClientEdit = client;
            CountChangedFields = 0;

            if (ClientEdit != null)
            {
                ClientEdit.PropertyChanged +=
                    new PropertyChangedEventHandler(ClientEdit_PropertyChanged);
            }

            // Originals are captured only while isChecked is not true (false or null). Once the
            // entity is flagged, the stored originals are kept, so later calls count changes
            // against those first values rather than against the entity's current ones.
            if (client.isChecked != true)//Заполняем при первом вызове
            {
                ClientEdit.fk = client.f;
                ClientEdit.ik = client.i;
                ClientEdit.ok = client.o;
                ClientEdit.checkedDate = client.birthday;
            }

            // Same counting as GetCountChangedFields, done after the reset to zero above.
            if (IsChangedF())
            {
                CountChangedFields += 1;
            }
            if (IsChangedI())
            {
                CountChangedFields += 1;
            }
            if (IsChangedO())
            {
                CountChangedFields += 1;
            }
            if (IsChangedBirthday())
            {
                CountChangedFields += 1;
            }

            // Заполняем максимумы и минимумы
            MaxF = ClientEdit.fk.Length + 1;
            MaxI = ClientEdit.ik.Length + 1;
            // A null original patronymic counts as length 0, giving MaxO 1 and MinO -1.
            MaxO = (ClientEdit.ok?.Length ?? 0) + 1;

            // Example: a 6-letter original surname gives MaxF 7 and MinF 5.
            MinF = ClientEdit.fk.Length - 1;
            MinI = ClientEdit.ik.Length - 1;
            MinO = (ClientEdit.ok?.Length ?? 0) - 1;
        }

        /// <summary>
        /// Resets to zero and adds one per differing field, so the result ranges from 0 to 4. Each
        /// assignment goes through the CountChangedFields setter and raises its change
        /// notification.
        /// </summary>
        public void GetCountChangedFields()
        {
            CountChangedFields = 0;
            if (IsChangedF())
            {
                CountChangedFields += 1;
            }
            if (IsChangedI())
            {
                CountChangedFields += 1;
            }
            if (IsChangedO())
            {
                CountChangedFields += 1;
            }
            if (IsChangedBirthday())
            {
                CountChangedFields += 1;
            }
        }
    }
}
