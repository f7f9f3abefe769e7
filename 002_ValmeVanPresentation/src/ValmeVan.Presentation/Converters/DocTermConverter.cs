/*
 * Works out a document's term date for a five-value WPF multi-binding. The constructor resolves
 * the term repository once from the shared injection kernel. Convert then either passes the first
 * date through for a document that has no identifier yet, or adds the stored years, months and
 * days for the matching document type and task to the second date. Any failure yields null.
 */
using System;
using System.Linq;
using Ninject;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using System.Windows.Data;

namespace ValmeVan.Presentation.Converters
{
    public class DocTermConverter : IMultiValueConverter
    {
        /// <summary>
        /// Resolved in the constructor and left null when the kernel is not set or resolution
        /// throws; Convert reads it only for a document with an identifier.
        /// </summary>
        public IDocSrokRepository DocSrocRepos { get; set; }

        public DocTermConverter()
        {
            try
            {
                if (InjectionKernelHelper.Kernel != null)
                {
                    DocSrocRepos = InjectionKernelHelper.Kernel.Get<IDocSrokRepository>();
                }
            }
            catch { }

        }

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime? toReturn = null;
            try
            {
                // Fewer than five values, or a null array, leaves the result null.
                if (values != null && values.Length >= 5)
                {
                    var o1 = values[0] as DateTime?;
                    var o2 = values[1] as DateTime?;
                    var doc = values[2] as mgo_doc;
                    var tipDoc = values[3] as short?;
                    var pr_task = values[4] as int?;
                    // A null document, or one whose uidoc is Guid.Empty, takes the else branch and
                    // shows the first bound date unchanged.
                    if (doc != null && doc.uidoc != Guid.Empty)
                    {
                        if (o2.HasValue && tipDoc.HasValue && pr_task.HasValue)
                        {
                            // Only the first row matching both tipdoc and pr_task is used; with no
                            // match the result stays null.
                            var item = DocSrocRepos.Entities.Where(d => d.tipdoc == tipDoc && d.pr_task == pr_task)
                                                       .FirstOrDefault();
                            if (item != null)
                            {
                                var nd = o2.Value;
                                // Years, then months, then days are added, each null part counting
                                // as zero. With a base of 30 January, rmonth 1 and rday 1, the
                                // month step clamps to the end of February and the day step then
                                // moves to 1 March.
                                nd = nd.AddYears(item.ryear ?? 0);
                                nd = nd.AddMonths(item.rmonth ?? 0);
                                nd = nd.AddDays(item.rday ?? 0);
                                toReturn = nd;
                            }
                        }
                    }
                    else
                    {
                        toReturn = o1;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception, including one from the repository query, leaves the result null.
                exc.ToString();
                //ignored
            }
            return toReturn;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new [] {value};
        }
    }
}
