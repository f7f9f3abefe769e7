/*
 * Holds the criteria of an advanced filter as bindable state. Each criterion has a field and a
 * public property whose setter stores the new value and then raises a property-changed
 * notification through the MVVM Light ViewModelBase, so a bound view and any listener stay in
 * step. Every setter first compares the incoming value with the stored one and returns early when
 * they are equal, so writing the same value again raises nothing. No setter reads or changes
 * another field, so From/To pairs, flags and codes can be set in any order and are never checked
 * against each other.
 */
using System;
using GalaSoft.MvvmLight;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Presentation.Model
{
    /// <summary>
    /// Derives from ViewModelBase only to get RaisePropertyChanged. There is no constructor, so a
    /// new instance starts with every criterion at its field default: null for nullable dates and
    /// numbers and for ObjType, an empty string for text, Guid.Empty for the two Guid keys and
    /// false for the flags.
    /// </summary>
    public class AdvancedFilterViewModel  : ViewModelBase
    {
        #region ObjType

        /// <summary>
        /// The value is the exact property name. Passing it to RaisePropertyChanged tells listeners
        /// which property changed, and a PropertyChanged handler can compare e.PropertyName with
        /// this constant instead of a literal.
        /// </summary>
        public const string ObjTypePropertyName = "ObjType";

        /// <summary>
        /// There is no initializer, so ObjType is null until something assigns it.
        /// </summary>
        private mgo_tip_oh _objType;

        /// <summary>
        /// The only criterion held as an entity object rather than a value type or string.
        /// </summary>
        public mgo_tip_oh ObjType
        {
            get
            {
                return _objType;
            }
            set
            {
                // Uses whatever == means for mgo_tip_oh. When it is equal to the stored object,
                // the setter exits before notifying, and two-way bindings that write the value
                // back do not cause a second event.
                if (_objType == value)
                {
                    return;
                }
 
                var oldValue = _objType;
                // The field is assigned before the notification, so a handler that reads ObjType
                // inside PropertyChanged already sees the new object.
                _objType = value;
                RaisePropertyChanged(ObjTypePropertyName);
            }
        }
        #endregion

        #region KodAo2Char

        public const string KodAo2CharPropertyName = "KodAo2Char";

        /// <summary>
        /// Starts as an empty string rather than null, so a bound text box shows no text. Assigning
        /// null later counts as a change because "" == null is false.
        /// </summary>
        private string _kodAo2Char = "";

        public string KodAo2Char
        {
            get
            {
                return _kodAo2Char;
            }
            set
            {
                // String == compares contents ordinally. A different string instance with the same
                // characters raises nothing, but "ab" to "AB" raises, because case is not ignored.
                if (_kodAo2Char == value)
                {
                    return;
                }
 
                var oldValue = _kodAo2Char;
                _kodAo2Char = value;
                RaisePropertyChanged(KodAo2CharPropertyName);
            }
        }
        #endregion

        #region DateFrom

        public const string DateFromPropertyName = "DateFrom";

        /// <summary>
        /// Nullable, so the view can leave this lower bound unset. It stays null until a value is
        /// assigned.
        /// </summary>
        private DateTime? _dateFrom;

        public DateTime? DateFrom
        {
            get
            {
                return _dateFrom;
            }
            set
            {
                // Lifted equality on DateTime?: null == null is true, so clearing an already empty
                // date is silent. Null against any value is false, and two values compare by
                // Ticks. For example, midnight and noon of the same day differ in Ticks, so that
                // change raises DateFrom.
                if (_dateFrom == value)
                {
                    return;
                }
 
                var oldValue = _dateFrom;
                _dateFrom = value;
                // Only DateFrom is announced. DateTo is neither read nor adjusted here, so a range
                // with From later than To is stored as given.
                RaisePropertyChanged(DateFromPropertyName);
            }
        }
        #endregion

        #region DateTo

        public const string DateToPropertyName = "DateTo";

        /// <summary>
        /// Upper bound of the pair begun by DateFrom. It is stored independently and is not
        /// validated against it.
        /// </summary>
        private DateTime? _dateTo;

        public DateTime? DateTo
        {
            get
            {
                return _dateTo;
            }
            set
            {
                // DateTime equality ignores Kind. A local and a UTC value with the same Ticks are
                // equal here, so switching only the Kind raises nothing.
                if (_dateTo == value)
                {
                    return;
                }
 
                var oldValue = _dateTo;
                _dateTo = value;
                RaisePropertyChanged(DateToPropertyName);
            }
        }
        #endregion

        #region DateFromStatus

        public const string DateFromStatusPropertyName = "DateFromStatus";

        /// <summary>
        /// First of the Status date pair. Like the other pairs, it starts null and is never
        /// compared with its partner.
        /// </summary>
        private DateTime? _dateFromStatus;

        public DateTime? DateFromStatus
        {
            get
            {
                return _dateFromStatus;
            }
            set
            {
                // Equal values, including null to null, return early. No event reaches the view
                // for a redundant write.
                if (_dateFromStatus == value)
                {
                    return;
                }
 
                var oldValue = _dateFromStatus;
                _dateFromStatus = value;
                RaisePropertyChanged(DateFromStatusPropertyName);
            }
        }
        #endregion

        #region DateToStatus

        public const string DateToStatusPropertyName = "DateToStatus";

        /// <summary>
        /// Upper bound paired with DateFromStatus. Setting it does not touch DateFromStatus.
        /// </summary>
        private DateTime? _dateToStatus;

        public DateTime? DateToStatus
        {
            get
            {
                return _dateToStatus;
            }
            set
            {
                if (_dateToStatus == value)
                {
                    return;
                }
 
                var oldValue = _dateToStatus;
                _dateToStatus = value;
                // Raises "DateToStatus" after the field changes. Listeners filtering on
                // DateFromStatusPropertyName will not see this event.
                RaisePropertyChanged(DateToStatusPropertyName);
            }
        }
        #endregion

        #region DateFromPriem

        public const string DateFromPriemPropertyName = "DateFromPriem";

        /// <summary>
        /// Lower bound of the Priem date pair, null by default.
        /// </summary>
        private DateTime? _dateFromPriem;

        public DateTime? DateFromPriem
        {
            get
            {
                return _dateFromPriem;
            }
            set
            {
                if (_dateFromPriem == value)
                {
                    return;
                }
 
                var oldValue = _dateFromPriem;
                _dateFromPriem = value;
                // Each setter announces only its own name, so a view showing both bounds of the
                // pair gets two separate events when both are changed.
                RaisePropertyChanged(DateFromPriemPropertyName);
            }
        }
        #endregion

        #region DateToPriem

        public const string DateToPriemPropertyName = "DateToPriem";

        /// <summary>
        /// Upper bound paired with DateFromPriem. No ordering rule is enforced between them.
        /// </summary>
        private DateTime? _dateToPriem;

        public DateTime? DateToPriem
        {
            get
            {
                return _dateToPriem;
            }
            set
            {
                if (_dateToPriem == value)
                {
                    return;
                }
 
                var oldValue = _dateToPriem;
                _dateToPriem = value;
                RaisePropertyChanged(DateToPriemPropertyName);
            }
        }
        #endregion

        #region DateFromUdloDateSrok

        public const string DateFromUdloDateSrokPropertyName = "DateFromUdloDateSrok";

        /// <summary>
        /// Holds its own value, separate from DateFromUdlo and from DateSrokFromUdlo. Each of the
        /// three Udlo-related lower bounds can differ.
        /// </summary>
        private DateTime? _dateFromUdloDateSrok;

        public DateTime? DateFromUdloDateSrok
        {
            get
            {
                return _dateFromUdloDateSrok;
            }
            set
            {
                // Same guard as the other date setters: null to null or identical Ticks exits
                // without raising.
                if (_dateFromUdloDateSrok == value)
                {
                    return;
                }
 
                var oldValue = _dateFromUdloDateSrok;
                _dateFromUdloDateSrok = value;
                RaisePropertyChanged(DateFromUdloDateSrokPropertyName);
            }
        }
        #endregion

        #region DateToUdloDateSrok

        public const string DateToUdloDateSrokPropertyName = "DateToUdloDateSrok";

        /// <summary>
        /// Upper bound paired with DateFromUdloDateSrok. It is independent of DateToUdlo and
        /// DateSrokToUdlo.
        /// </summary>
        private DateTime? _dateToUdloDateSrok;

        public DateTime? DateToUdloDateSrok
        {
            get
            {
                return _dateToUdloDateSrok;
            }
            set
            {
                if (_dateToUdloDateSrok == value)
                {
                    return;
                }
 
                var oldValue = _dateToUdloDateSrok;
                _dateToUdloDateSrok = value;
                RaisePropertyChanged(DateToUdloDateSrokPropertyName);
            }
        }
        #endregion

        #region DateFromMedDateSrok

        public const string DateFromMedDateSrokPropertyName = "DateFromMedDateSrok";

        /// <summary>
        /// Lower bound of the MedDateSrok pair. It starts null.
        /// </summary>
        private DateTime? _dateFromMedDateSrok;

        public DateTime? DateFromMedDateSrok
        {
            get
            {
                return _dateFromMedDateSrok;
            }
            set
            {
                if (_dateFromMedDateSrok == value)
                {
                    return;
                }
 
                var oldValue = _dateFromMedDateSrok;
                _dateFromMedDateSrok = value;
                // Notification follows the assignment, so a handler reacting to
                // "DateFromMedDateSrok" reads the updated value.
                RaisePropertyChanged(DateFromMedDateSrokPropertyName);
            }
        }
        #endregion

        #region DateToMedDateSrok

        public const string DateToMedDateSrokPropertyName = "DateToMedDateSrok";

        /// <summary>
        /// Upper bound paired with DateFromMedDateSrok and stored without any check against it.
        /// </summary>
        private DateTime? _dateToMedDateSrok;

        public DateTime? DateToMedDateSrok
        {
            get
            {
                return _dateToMedDateSrok;
            }
            set
            {
                if (_dateToMedDateSrok == value)
                {
                    return;
                }
 
                var oldValue = _dateToMedDateSrok;
                _dateToMedDateSrok = value;
                RaisePropertyChanged(DateToMedDateSrokPropertyName);
            }
        }
        #endregion

        #region DateFromProt

        public const string DateFromProtPropertyName = "DateFromProt";

        /// <summary>
        /// Lower bound of the Prot date pair. It is kept apart from the ProtCk pair below, which
        /// has its own fields.
        /// </summary>
        private DateTime? _dateFromProt;

        public DateTime? DateFromProt
        {
            get
            {
                return _dateFromProt;
            }
            set
            {
                if (_dateFromProt == value)
                {
                    return;
                }
 
                var oldValue = _dateFromProt;
                _dateFromProt = value;
                // Changing this property leaves DateFromProtCk untouched, even though the names
                // overlap.
                RaisePropertyChanged(DateFromProtPropertyName);
            }
        }
        #endregion

        #region DateToProt

        public const string DateToProtPropertyName = "DateToProt";

        /// <summary>
        /// Upper bound paired with DateFromProt.
        /// </summary>
        private DateTime? _dateToProt;

        public DateTime? DateToProt
        {
            get
            {
                return _dateToProt;
            }
            set
            {
                if (_dateToProt == value)
                {
                    return;
                }
 
                var oldValue = _dateToProt;
                _dateToProt = value;
                RaisePropertyChanged(DateToProtPropertyName);
            }
        }
        #endregion

        #region DateFromProtCk

        public const string DateFromProtCkPropertyName = "DateFromProtCk";

        /// <summary>
        /// Lower bound of the ProtCk pair. It starts null and is set only through its own property.
        /// </summary>
        private DateTime? _dateFromProtCk;

        public DateTime? DateFromProtCk
        {
            get
            {
                return _dateFromProtCk;
            }
            set
            {
                // Null to a value, and a value to null, both pass the guard. The view is notified
                // whether the bound is being set or cleared.
                if (_dateFromProtCk == value)
                {
                    return;
                }
 
                var oldValue = _dateFromProtCk;
                _dateFromProtCk = value;
                RaisePropertyChanged(DateFromProtCkPropertyName);
            }
        }
        #endregion

        #region DateToProtCk

        public const string DateToProtCkPropertyName = "DateToProtCk";

        /// <summary>
        /// Upper bound paired with DateFromProtCk.
        /// </summary>
        private DateTime? _dateToProtCk;

        public DateTime? DateToProtCk
        {
            get
            {
                return _dateToProtCk;
            }
            set
            {
                if (_dateToProtCk == value)
                {
                    return;
                }
 
                var oldValue = _dateToProtCk;
                _dateToProtCk = value;
                RaisePropertyChanged(DateToProtCkPropertyName);
            }
        }
        #endregion

        #region DateFromUdlo

        public const string DateFromUdloPropertyName = "DateFromUdlo";

        /// <summary>
        /// Lower bound of the Udlo pair. It is a different field from _dateFromUdloDateSrok and
        /// _dateSrokFromUdlo.
        /// </summary>
        private DateTime? _dateFromUdlo;

        public DateTime? DateFromUdlo
        {
            get
            {
                return _dateFromUdlo;
            }
            set
            {
                if (_dateFromUdlo == value)
                {
                    return;
                }
 
                var oldValue = _dateFromUdlo;
                _dateFromUdlo = value;
                RaisePropertyChanged(DateFromUdloPropertyName);
            }
        }
        #endregion

        #region DateToUdlo

        public const string DateToUdloPropertyName = "DateToUdlo";

        /// <summary>
        /// Upper bound paired with DateFromUdlo.
        /// </summary>
        private DateTime? _dateToUdlo;

        public DateTime? DateToUdlo
        {
            get
            {
                return _dateToUdlo;
            }
            set
            {
                if (_dateToUdlo == value)
                {
                    return;
                }
 
                var oldValue = _dateToUdlo;
                _dateToUdlo = value;
                RaisePropertyChanged(DateToUdloPropertyName);
            }
        }
        #endregion

        #region DateSrokFromUdlo

        public const string DateSrokFromUdloPropertyName = "DateSrokFromUdlo";

        /// <summary>
        /// Distinct from _dateFromUdloDateSrok despite the similar name. Each has its own property
        /// and notification name, so setting one leaves the other unchanged.
        /// </summary>
        private DateTime? _dateSrokFromUdlo;

       

        public DateTime? DateSrokFromUdlo
        {
            get
            {
                return _dateSrokFromUdlo;
            }
            set
            {
                if (_dateSrokFromUdlo == value)
                {
                    return;
                }
 
                var oldValue = _dateSrokFromUdlo;
                _dateSrokFromUdlo = value;

                // Raises "DateSrokFromUdlo", not "DateFromUdloDateSrok". Handlers must match the
                // exact constant.
                RaisePropertyChanged(DateSrokFromUdloPropertyName);
            }
        }
        #endregion

        #region DateSrokToUdlo
        public const string DateSrokToUdloPropertyName = "DateSrokToUdlo";

        /// <summary>
        /// Upper bound paired with DateSrokFromUdlo. It is likewise separate from
        /// _dateToUdloDateSrok.
        /// </summary>
        private DateTime? _dateSrokToUdlo;

        public DateTime? DateSrokToUdlo
        {
            get
            {
                return _dateSrokToUdlo;
            }
            set
            {
                if (_dateSrokToUdlo == value)
                {
                    return;
                }
 
                var oldValue = _dateSrokToUdlo;
                _dateSrokToUdlo = value;
                RaisePropertyChanged(DateSrokToUdloPropertyName);
            }
        }
        #endregion

        #region DateAddFrom

        public const string DateAddFromPropertyName = "DateAddFrom";

        /// <summary>
        /// Lower bound of the Add date pair. It starts null.
        /// </summary>
        private DateTime? _dateAddFrom;

        public DateTime? DateAddFrom
        {
            get
            {
                return _dateAddFrom;
            }
            set
            {
                if (_dateAddFrom == value)
                {
                    return;
                }
 
                var oldValue = _dateAddFrom;
                _dateAddFrom = value;
                RaisePropertyChanged(DateAddFromPropertyName);
            }
        }
        #endregion

        #region DateAddTo

        public const string DateAddToPropertyName = "DateAddTo";

        /// <summary>
        /// Upper bound paired with DateAddFrom.
        /// </summary>
        private DateTime? _dateAddTo;

        public DateTime? DateAddTo
        {
            get
            {
                return _dateAddTo;
            }
            set
            {
                if (_dateAddTo == value)
                {
                    return;
                }
 
                var oldValue = _dateAddTo;
                _dateAddTo = value;
                RaisePropertyChanged(DateAddToPropertyName);
            }
        }
        #endregion

        #region DateBirthdayFrom

        public const string DateBirthdayFromPropertyName = "DateBirthdayFrom";

        /// <summary>
        /// Lower bound of the Birthday pair. Any DateTime is accepted, with no range check.
        /// </summary>
        private DateTime? _dateBirthdayFrom;

        public DateTime? DateBirthdayFrom
        {
            get
            {
                return _dateBirthdayFrom;
            }
            set
            {
                if (_dateBirthdayFrom == value)
                {
                    return;
                }
 
                var oldValue = _dateBirthdayFrom;
                _dateBirthdayFrom = value;
                RaisePropertyChanged(DateBirthdayFromPropertyName);
            }
        }
        #endregion

        #region DateBirthdayTo

        public const string DateBirthdayToPropertyName = "DateBirthdayTo";

        /// <summary>
        /// Upper bound paired with DateBirthdayFrom.
        /// </summary>
        private DateTime? _dateBirthdayTo;

        public DateTime? DateBirthdayTo
        {
            get
            {
                return _dateBirthdayTo;
            }
            set
            {
                if (_dateBirthdayTo == value)
                {
                    return;
                }
 
                var oldValue = _dateBirthdayTo;
                _dateBirthdayTo = value;
                RaisePropertyChanged(DateBirthdayToPropertyName);
            }
        }
        #endregion

        #region GunKind

        public const string GunKindPropertyName = "GunKind";

        /// <summary>
        /// A nullable short code. Null is the default and stays until a number is assigned.
        /// </summary>
        private short? _gunKind;

        public short? GunKind
        {
            get
            {
                return _gunKind;
            }
            set
            {
                // For example, null to 3 raises "GunKind", 3 to 3 returns early, and 3 to null
                // raises again, because lifted == is false when only one side is null.
                if (_gunKind == value)
                {
                    return;
                }
 
                var oldValue = _gunKind;
                _gunKind = value;
                RaisePropertyChanged(GunKindPropertyName);
            }
        }
        #endregion

        #region GunType

        public const string GunTypePropertyName = "GunType";

        /// <summary>
        /// Held as a nullable short alongside GunKind. Neither setter adjusts the other.
        /// </summary>
        private short? _gunType;

        public short? GunType
        {
            get
            {
                return _gunType;
            }
            set
            {
                if (_gunType == value)
                {
                    return;
                }
 
                var oldValue = _gunType;
                _gunType = value;
                RaisePropertyChanged(GunTypePropertyName);
            }
        }
        #endregion

        #region GunCaliber

        public const string GunCaliberPropertyName = "GunCaliber";

        /// <summary>
        /// A nullable short, stored exactly as given. There is no check for zero or negative
        /// values.
        /// </summary>
        private short? _gunCaliber;

        public short? GunCaliber
        {
            get
            {
                return _gunCaliber;
            }
            set
            {
                if (_gunCaliber == value)
                {
                    return;
                }
 
                var oldValue = _gunCaliber;
                _gunCaliber = value;
                RaisePropertyChanged(GunCaliberPropertyName);
            }
        }
        #endregion

        #region EmployeesFrom

        public const string EmployeesFromPropertyName = "EmployeesFrom";

        /// <summary>
        /// Lower bound of an integer range. Any int, including negatives, is stored unchanged.
        /// </summary>
        private int? _employeesFrom;

        public int? EmployeesFrom
        {
            get
            {
                return _employeesFrom;
            }
            set
            {
                // For example, null to 5 raises "EmployeesFrom", and assigning 5 again is silent.
                if (_employeesFrom == value)
                {
                    return;
                }
 
                var oldValue = _employeesFrom;
                _employeesFrom = value;
                RaisePropertyChanged(EmployeesFromPropertyName);
            }
        }
        #endregion

        #region EmployeesTo

        public const string EmployeesToPropertyName = "EmployeesTo";

        /// <summary>
        /// Upper bound paired with EmployeesFrom. Nothing ensures it is not below EmployeesFrom, so
        /// 10 and 2 can coexist.
        /// </summary>
        private int? _employeesTo;

        public int? EmployeesTo
        {
            get
            {
                return _employeesTo;
            }
            set
            {
                if (_employeesTo == value)
                {
                    return;
                }
 
                var oldValue = _employeesTo;
                _employeesTo = value;
                RaisePropertyChanged(EmployeesToPropertyName);
            }
        }
        #endregion

        #region SecObjectsFrom

        public const string SecObjectsFromPropertyName = "SecObjectsFrom";

        /// <summary>
        /// Lower bound of the SecObjects count range. It starts null.
        /// </summary>
        private int? _secObjectsFrom;

        public int? SecObjectsFrom
        {
            get
            {
                return _secObjectsFrom;
            }
            set
            {
                if (_secObjectsFrom == value)
                {
                    return;
                }
 
                var oldValue = _secObjectsFrom;
                _secObjectsFrom = value;
                RaisePropertyChanged(SecObjectsFromPropertyName);
            }
        }
        #endregion

        #region SecObjectsTo

        public const string SecObjectsToPropertyName = "SecObjectsTo";

        /// <summary>
        /// Upper bound paired with SecObjectsFrom.
        /// </summary>
        private int? _secObjectsTo;

        public int? SecObjectsTo
        {
            get
            {
                return _secObjectsTo;
            }
            set
            {
                if (_secObjectsTo == value)
                {
                    return;
                }
 
                var oldValue = _secObjectsTo;
                _secObjectsTo = value;
                RaisePropertyChanged(SecObjectsToPropertyName);
            }
        }
        #endregion

        #region ProvUlFrom

        public const string ProvUlFromPropertyName = "ProvUlFrom";

        /// <summary>
        /// Lower bound of the ProvUl count range. It is nullable, so the range can stay open on
        /// this side.
        /// </summary>
        private int? _provUlFrom;

        public int? ProvUlFrom
        {
            get
            {
                return _provUlFrom;
            }
            set
            {
                if (_provUlFrom == value)
                {
                    return;
                }
 
                var oldValue = _provUlFrom;
                _provUlFrom = value;
                RaisePropertyChanged(ProvUlFromPropertyName);
            }
        }
        #endregion

        #region ProvUlTo

        public const string ProvUlToPropertyName = "ProvUlTo";

        /// <summary>
        /// Upper bound paired with ProvUlFrom.
        /// </summary>
        private int? _provUlTo;

        public int? ProvUlTo
        {
            get
            {
                return _provUlTo;
            }
            set
            {
                if (_provUlTo == value)
                {
                    return;
                }
 
                var oldValue = _provUlTo;
                _provUlTo = value;
                RaisePropertyChanged(ProvUlToPropertyName);
            }
        }
        #endregion

        #region NameKrat

        public const string NameKratPropertyName = "NameKrat";

        /// <summary>
        /// Starts empty. The setter does not trim or change case, so " a" and "a" are stored and
        /// compared as different text.
        /// </summary>
        private string _nameKrat = "";

        public string NameKrat
        {
            get
            {
                return _nameKrat;
            }
            set
            {
                if (_nameKrat == value)
                {
                    return;
                }
 
                var oldValue = _nameKrat;
                _nameKrat = value;
                RaisePropertyChanged(NameKratPropertyName);
            }
        }
        #endregion

        #region Inspector

        public const string InspectorPropertyName = "Inspector";

        /// <summary>
        /// Starts empty. Whatever string the view writes, including null, is stored as is.
        /// </summary>
        private string _inspector = "";

        public string Inspector
        {
            get
            {
                return _inspector;
            }
            set
            {
                if (_inspector == value)
                {
                    return;
                }
 
                var oldValue = _inspector;
                _inspector = value;
                RaisePropertyChanged(InspectorPropertyName);
            }
        }
        #endregion

        #region TipOrg

        public const string TipOrgPropertyName = "TipOrg";

        /// <summary>
        /// Nullable short code. Null is the default until assigned.
        /// </summary>
        private short? _tipOrg;

        public short? TipOrg
        {
            get
            {
                return _tipOrg;
            }
            set
            {
                if (_tipOrg == value)
                {
                    return;
                }
 
                var oldValue = _tipOrg;
                _tipOrg = value;
                RaisePropertyChanged(TipOrgPropertyName);
            }
        }
        #endregion

        #region StatusOrg

        public const string StatusOrgPropertyName = "StatusOrg";

        /// <summary>
        /// Nullable short, independent of TipOrg. Setting one does not reset the other.
        /// </summary>
        private short? _statusOrg;

        public short? StatusOrg
        {
            get
            {
                return _statusOrg;
            }
            set
            {
                if (_statusOrg == value)
                {
                    return;
                }
 
                var oldValue = _statusOrg;
                _statusOrg = value;
                RaisePropertyChanged(StatusOrgPropertyName);
            }
        }
        #endregion

        #region UidOvd

        /// <summary>
        /// The constant is named KeyOvd, but its value is "UidUvd", the name of the property below.
        /// Listeners must therefore compare against "UidUvd", and this constant is what the UidUvd
        /// setter raises.
        /// </summary>
        public const string KeyOvdPropertyName = "UidUvd";

        /// <summary>
        /// The initializer gives the same value as default(Guid), so the property reads as
        /// Guid.Empty until assigned.
        /// </summary>
        private Guid  _uidOvd = Guid.Empty;

        public Guid UidUvd
        {
            get
            {
                return _uidOvd;
            }
            set
            {
                // Guid == compares all 128 bits, so only an identical Guid skips the notification.
                if (_uidOvd == value)
                {
                    return;
                }
 
                var oldValue = _uidOvd;
                _uidOvd = value;
                RaisePropertyChanged(KeyOvdPropertyName);
            }
        }
        #endregion

        #region KeyOvdLic

        public const string KeyOvdLicPropertyName = "KeyOvdLic";

        /// <summary>
        /// Second Guid key, also Guid.Empty until assigned. It is unrelated to UidUvd.
        /// </summary>
        private Guid _keyOvdLic = Guid.Empty;

        public Guid KeyOvdLic
        {
            get
            {
                return _keyOvdLic;
            }
            set
            {
                if (_keyOvdLic == value)
                {
                    return;
                }
 
                var oldValue = _keyOvdLic;
                _keyOvdLic = value;
                RaisePropertyChanged(KeyOvdLicPropertyName);
            }
        }
        #endregion

        #region UlNeyavka

        public const string UlNeyavkaPropertyName = "UlNeyavka";

        /// <summary>
        /// Flags default to false. Each setter raises only when the value actually flips.
        /// </summary>
        private bool _ulNeyavka;

        public bool UlNeyavka
        {
            get
            {
                return _ulNeyavka;
            }
            set
            {
                // For example, false to true raises "UlNeyavka", a second true is silent, and true
                // to false raises again.
                if (_ulNeyavka == value)
                {
                    return;
                }
 
                var oldValue = _ulNeyavka;
                _ulNeyavka = value;
                RaisePropertyChanged(UlNeyavkaPropertyName);
            }
        }
        #endregion

        #region UlEmplRegistration

        public const string UlEmplRegistrationPropertyName = "UlEmplRegistration";

        /// <summary>
        /// Boolean flag, false by default. It is independent of the other Ul flags.
        /// </summary>
        private bool _ulEmplRegistration;

        public bool UlEmplRegistration
        {
            get
            {
                return _ulEmplRegistration;
            }
            set
            {
                if (_ulEmplRegistration == value)
                {
                    return;
                }
 
                var oldValue = _ulEmplRegistration;
                _ulEmplRegistration = value;
                RaisePropertyChanged(UlEmplRegistrationPropertyName);
            }
        }
        #endregion

        #region UlEmplNoRank

        public const string UlEmplNoRankPropertyName = "UlEmplNoRank";

        /// <summary>
        /// Boolean flag, false by default. Changing it does not affect UlEmplRegistration or
        /// UlNeyavka.
        /// </summary>
        private bool _ulEmplNoRank;

        

        public bool UlEmplNoRank
        {
            get
            {
                return _ulEmplNoRank;
            }
            set
            {
                if (_ulEmplNoRank == value)
                {
                    return;
                }
 
                var oldValue = _ulEmplNoRank;
                _ulEmplNoRank = value;
                RaisePropertyChanged(UlEmplNoRankPropertyName);
            }
        }
        #endregion

        #region TaskDoc

        public const string TaskDocPropertyName = "TaskDoc";

        /// <summary>
        /// Nullable short, null until assigned.
        /// </summary>
        private short? _taskDoc;

        public short? TaskDoc
        {
            get
            {
                return _taskDoc;
            }
            set
            {
                if (_taskDoc == value)
                {
                    return;
                }
 
                var oldValue = _taskDoc;
                _taskDoc = value;
                RaisePropertyChanged(TaskDocPropertyName);
            }
        }
        #endregion

        #region ResultPpFalse

        public const string ResultPpFalsePropertyName = "ResultPpFalse";

        /// <summary>
        /// Boolean flag stored as given. A false value is the default, not a cleared state.
        /// </summary>
        private bool _resultPpFalse;

        public bool ResultPpFalse
        {
            get
            {
                return _resultPpFalse;
            }
            set
            {
                if (_resultPpFalse == value)
                {
                    return;
                }
 
                var oldValue = _resultPpFalse;
                _resultPpFalse = value;
                RaisePropertyChanged(ResultPpFalsePropertyName);
            }
        }
        #endregion

        #region InspectorAdd

        public const string InspectorAddPropertyName = "InspectorAdd";

        /// <summary>
        /// Starts empty. It is a separate field from _inspector, so the two texts can differ.
        /// </summary>
        private string _inspectorAdd = "";

        public string InspectorAdd
        {
            get
            {
                return _inspectorAdd;
            }
            set
            {
                if (_inspectorAdd == value)
                {
                    return;
                }
 
                var oldValue = _inspectorAdd;
                _inspectorAdd = value;
                RaisePropertyChanged(InspectorAddPropertyName);
            }
        }
        #endregion

        #region Vidana

        public const string VidanaPropertyName = "Vidana";

        /// <summary>
        /// Starts empty and is stored unchanged on each write.
        /// </summary>
        private string _vidana = "";

        public string Vidana
        {
            get
            {
                return _vidana;
            }
            set
            {
                if (_vidana == value)
                {
                    return;
                }
 
                var oldValue = _vidana;
                _vidana = value;
                RaisePropertyChanged(VidanaPropertyName);
            }
        }
        #endregion

        #region KodKat

        public const string KodKatPropertyName = "KodKat";

        /// <summary>
        /// Nullable short, null by default. Like the other codes, it has no range check.
        /// </summary>
        private short? _kodKat;

        public short? KodKat
        {
            get
            {
                return _kodKat;
            }
            set
            {
                if (_kodKat == value)
                {
                    return;
                }
 
                var oldValue = _kodKat;
                _kodKat = value;
                RaisePropertyChanged(KodKatPropertyName);
            }
        }
        #endregion

        #region RegionCode

        public const string RegionCodePropertyName = "RegionCode";

        /// <summary>
        /// Text code starting empty. Comparison is ordinal, so values that differ only in spacing
        /// or case count as changes.
        /// </summary>
        private string  _regionCode = "";

        public string RegionCode
        {
            get
            {
                return _regionCode;
            }
            set
            {
                if (_regionCode == value)
                {
                    return;
                }
 
                var oldValue = _regionCode;
                _regionCode = value;
                RaisePropertyChanged(RegionCodePropertyName);
            }
        }
        #endregion

        #region RankResult

        public const string RankResultPropertyName = "RankResult";

        /// <summary>
        /// Starts empty. The setter accepts any string, including null.
        /// </summary>
        private string  _rankResult = "";

       

        public string RankResult
        {
            get
            {
                return _rankResult;
            }
            set
            {
                if (_rankResult == value)
                {
                    return;
                }
 
                var oldValue = _rankResult;
                _rankResult = value;
                RaisePropertyChanged(RankResultPropertyName);
            }
        }
        #endregion

        #region DocCreated

        public const string DocCreatedPropertyName = "DocCreated";

        /// <summary>
        /// Boolean flag, false by default. Its notification fires only on an actual change of
        /// value.
        /// </summary>
        private bool _docCreated;

        public bool DocCreated
        {
            get
            {
                return _docCreated;
            }
            set
            {
                if (_docCreated == value)
                {
                    return;
                }
 
                var oldValue = _docCreated;
                _docCreated = value;
                RaisePropertyChanged(DocCreatedPropertyName);
            }
        }
        #endregion

        #region NotificationType

        public const string NotificationTypePropertyName = "NotificationType";

        /// <summary>
        /// Held as free text rather than a numeric code, and starts empty.
        /// </summary>
        private string _notificationType = "";

        public string NotificationType
        {
            get
            {
                return _notificationType;
            }
            set
            {
                if (_notificationType == value)
                {
                    return;
                }
 
                var oldValue = _notificationType;
                _notificationType = value;
                RaisePropertyChanged(NotificationTypePropertyName);
            }
        }
        #endregion

        #region PrBaseKxo

        public const string PrBaseKxoPropertyName = "PrBaseKxo";

        /// <summary>
        /// The last flag, false by default. Like every other setter, it assigns the field before
        /// raising its own name.
        /// </summary>
        private bool _prBaseKxo;

        public bool PrBaseKxo
        {
            get
            {
                return _prBaseKxo;
            }
            set
            {
                if (_prBaseKxo == value)
                {
                    return;
                }
 
                var oldValue = _prBaseKxo;
                _prBaseKxo = value;
                RaisePropertyChanged(PrBaseKxoPropertyName);
            }
        }
        #endregion

    }
}
