// Замена пакета MySql.Data.EntityFramework (не раздаётся реестром пакетов), написана для этого проекта:
// описание типов хранилища MySQL/MariaDB для EF6 (сами типы — в ProviderManifest.xml).
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Xml;

namespace MySql.Data.EntityFramework
{
    public class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public MySqlProviderManifest()
            : base(XmlReader.Create(typeof(MySqlProviderManifest).Assembly.GetManifestResourceStream("MySql.Data.EntityFramework.ProviderManifest.xml")))
        {
        }

        // Тип хранилища -> тип EDM
        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            string name = storeType.EdmType.Name.ToLowerInvariant();
            PrimitiveType edm = PrimitiveType.GetEdmPrimitiveType(StoreTypeNameToEdmPrimitiveType[name].PrimitiveTypeKind);
            Facet f;
            switch (name)
            {
                case "char":
                case "varchar":
                    if (storeType.Facets.TryGetValue("MaxLength", false, out f) && !f.IsUnbounded && f.Value != null)
                        return TypeUsage.CreateStringTypeUsage(edm, true, name == "char", (int)f.Value);
                    return TypeUsage.CreateStringTypeUsage(edm, true, name == "char");
                case "longtext":
                    return TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "longblob":
                    return TypeUsage.CreateBinaryTypeUsage(edm, false);
                case "decimal":
                    Facet p, s;
                    if (storeType.Facets.TryGetValue("Precision", false, out p) && storeType.Facets.TryGetValue("Scale", false, out s)
                        && !p.IsUnbounded && !s.IsUnbounded && p.Value != null && s.Value != null)
                        return TypeUsage.CreateDecimalTypeUsage(edm, (byte)p.Value, (byte)s.Value);
                    return TypeUsage.CreateDecimalTypeUsage(edm);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        // Тип EDM -> тип хранилища (для моделей Code First)
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var prim = edmType.EdmType as PrimitiveType;
            if (prim == null) throw new NotSupportedException("Тип " + edmType + " не поддерживается");
            Facet f;
            switch (prim.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return Store("bit");
                case PrimitiveTypeKind.SByte: return Store("tinyint");
                case PrimitiveTypeKind.Byte: return Store("utinyint");
                case PrimitiveTypeKind.Int16: return Store("smallint");
                case PrimitiveTypeKind.Int32: return Store("int");
                case PrimitiveTypeKind.Int64: return Store("bigint");
                case PrimitiveTypeKind.Double: return Store("double");
                case PrimitiveTypeKind.Single: return Store("float");
                case PrimitiveTypeKind.Guid: return Store("guid");
                case PrimitiveTypeKind.DateTime: return Store("datetime");
                case PrimitiveTypeKind.Time: return Store("time");
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(StoreTypeNameToStorePrimitiveType["longblob"], false);
                case PrimitiveTypeKind.Decimal:
                    Facet p, s;
                    byte precision = 18, scale = 2;
                    if (edmType.Facets.TryGetValue("Precision", false, out p) && !p.IsUnbounded && p.Value != null) precision = (byte)p.Value;
                    if (edmType.Facets.TryGetValue("Scale", false, out s) && !s.IsUnbounded && s.Value != null) scale = (byte)s.Value;
                    return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["decimal"], precision, scale);
                case PrimitiveTypeKind.String:
                    bool fixedLength = edmType.Facets.TryGetValue("FixedLength", false, out f) && f.Value is bool && (bool)f.Value;
                    int? maxLength = null;
                    if (edmType.Facets.TryGetValue("MaxLength", false, out f) && !f.IsUnbounded && f.Value != null) maxLength = (int)f.Value;
                    if (maxLength == null || maxLength > 65535)
                        return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["longtext"], true, false);
                    if (fixedLength && maxLength <= 255)
                        return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["char"], true, true, maxLength.Value);
                    return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, maxLength.Value);
                default:
                    throw new NotSupportedException("Тип " + prim.PrimitiveTypeKind + " не поддерживается");
            }
        }

        private TypeUsage Store(string name)
        {
            return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType[name]);
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new ProviderIncompatibleException("Сведения " + informationType + " провайдер не даёт");
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '~';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            return argument.Replace("~", "~~").Replace("%", "~%").Replace("_", "~_");
        }

        public override bool SupportsInExpression()
        {
            return true;
        }
    }
}
