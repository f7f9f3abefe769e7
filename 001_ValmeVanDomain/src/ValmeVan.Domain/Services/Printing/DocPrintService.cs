/*
 * Turns a document record, or a list of them, into a printable file by choosing a generator from
 * the template's tipshablon code and then handing the result to TemplatesHelper.ShowFile. DocPrint
 * and DocsPrint first replace the shared _context with one from InjectionKernelHelper, then call
 * one of the TxxPrint methods. Each of those wraps that context in a matching data source, passes
 * it to a matching generator and returns the generator's FileData. Most generators receive the
 * document's uidoc and the template's namefile, a few receive the whole mgo_shablons record, and
 * one takes the full document list. GetFileNameFull builds a .docx name from the template name,
 * the document's GetDocSND value and the current time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using ValmeVan.Domain.Services.Printing.DocGenerators;
// ReSharper disable CheckNamespace

namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Implements IDocPrintService. Every template method reads the same _context field, so the
    /// context in effect is whichever one the constructor, DocsPrint or DocPrint assigned last.
    /// </summary>
    public class DocPrintService : IDocPrintService
    {
        /// <summary>
        /// Not readonly because DocsPrint and DocPrint reassign it on every call. The template
        /// methods read it when they build their data sources, so it must be set before any of them
        /// runs.
        /// </summary>
        private BellatorContext _context;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// The context passed here is used only by template methods called directly, before either
        /// print entry point runs. Both entry points overwrite it before they dispatch.
        /// </summary>
        public DocPrintService(BellatorContext context, IUnitOfWork unitOfWork)
        {
            _context = context;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Batch entry point: renders a whole list of documents into one FileData and shows it.
        /// Only tipshablon 51 to 55 are handled. Any other code skips generation but still reaches
        /// ShowFile with the default FileData.
        /// </summary>
        public bool DocsPrint(List<mgo_doc> docs, mgo_shablons shablons)
        {
            // Replaces the injected context with whatever InjectionKernelHelper.Get returns.
            // T47PrintDocs reads _context after this line, so its data source is built on this
            // context, not the constructor's.
            _context = InjectionKernelHelper.Get<BellatorContext>();
            // Stays as this default instance when the switch below matches no case, for example
            // tipshablon 1. That default is what ShowFile then receives.
            FileData fileData = new FileData();

            // All five codes 51 to 55 share one generator, and it sees only namefile. Any
            // difference between those templates has to come from the template file itself, not
            // from the code.
            switch (shablons.tipshablon)
            {
                case 51:
                case 52:
                case 53:
                case 54:
                case 55:
                    // The list is passed as given, with no filtering or ordering here. An empty or
                    // null list reaches T47GeneratorDocs unchanged.
                    fileData = T47PrintDocs(docs, shablons.namefile);
                    break;
            }

            // Called whether or not a case matched, so an unmatched code still ends in a ShowFile
            // call with an empty FileData.
            TemplatesHelper.ShowFile(fileData);

            // Returns true on every path that does not throw. Callers cannot use the result to
            // tell whether a template code was recognised.
            return true;
        }

        /// <summary>
        /// Single-document entry point: maps tipshablon to one TxxPrint method, passing doc.uidoc
        /// and either namefile or the whole shablons record, then shows the resulting file.
        /// </summary>
        public bool DocPrint(mgo_doc doc, mgo_shablons shablons)
        {
            // Same context swap as in DocsPrint. The chosen template method builds its data source
            // on the context resolved here.
            _context = InjectionKernelHelper.Get<BellatorContext>();
            // Left as the default when no case matches. Codes 51 to 55 (served only by DocsPrint),
            // 99, 104 to 107, 110, 114, 118 and anything above 144 have no case below.
            FileData fileData = new FileData();

            // C# matches case labels by value, so the order of the labels has no effect. A code
            // repeated in two cases would not compile, which guarantees that each code reaches
            // exactly one method.
            switch (shablons.tipshablon)
            {
                case 1:
                    fileData = T44Print(doc.uidoc, shablons.namefile);
                    break;
                case 2:
                    fileData = T45Print(doc.uidoc, shablons.namefile);
                    break;
                case 3:
                    fileData = T51Print(doc.uidoc, shablons.namefile);
                    break;
                case 4:
                    fileData = T50Print(doc.uidoc, shablons.namefile);
                    break;
                case 5:
                    fileData = T14Print(doc.uidoc, shablons.namefile);
                    break;
                case 6:
                    fileData = T15Print(doc.uidoc, shablons.namefile);
                    break;
                case 7:
                    fileData = T26Print(doc.uidoc, shablons.namefile);
                    break;
                case 8:
                    fileData = T23Print(doc.uidoc, shablons.namefile);
                    break;
                case 9:
                    fileData = T24Print(doc.uidoc, shablons.namefile);
                    break;
                case 10:
                    fileData = T25Print(doc.uidoc, shablons.namefile);
                    break;
                // Codes 11 and 12 go to T54Print with the whole mgo_shablons record rather than
                // just namefile, so that generator gets every field of the template entry.
                case 11:
                case 12:
                    fileData = T54Print(doc.uidoc, shablons);
                    break;
                // Three codes share T55Print, which also receives the full shablons record.
                case 13:
                case 14:
                case 15:
                    fileData = T55Print(doc.uidoc, shablons);
                    break;
                // Codes 16 and 17 both pass the full record to T56Print.
                case 16:
                case 17:
                    fileData = T56Print(doc.uidoc, shablons);
                    break;
                case 18:
                    fileData = T22Print(doc.uidoc, shablons.namefile);
                    break;
                case 19:
                    fileData = T48Print(doc.uidoc, shablons.namefile);
                    break;
                // Code 27 joins 20, 21 and 22 here even though it is not next to them numerically,
                // so all four render through T46Print.
                case 20:
                case 21:
                case 22:
                case 27:
                    fileData = T46Print(doc.uidoc, shablons.namefile);
                    break;
                case 23:
                    fileData = T43Print(doc.uidoc, shablons.namefile);
                    break;
                case 24:
                    fileData = T42Print(doc.uidoc, shablons.namefile);
                    break;
                // Codes 25 and 26 share T30Print with only the file name passed, so any difference
                // between them lies in the template file.
                case 25:
                case 26:
                    fileData = T30Print(doc.uidoc, shablons.namefile);
                    break;
                case 28:
                    fileData = T33Print(doc.uidoc, shablons.namefile);
                    break;
                case 29:
                    fileData = T34Print(doc.uidoc, shablons.namefile);
                    break;
                case 30:
                    fileData = T27Print(doc.uidoc, shablons.namefile);
                    break;
                case 31:
                    fileData = T29Print(doc.uidoc, shablons.namefile);
                    break;
                case 32:
                    fileData = T19Print(doc.uidoc, shablons.namefile);
                    break;
                case 33:
                    fileData = T21Print(doc.uidoc, shablons.namefile);
                    break;
                case 34:
                    fileData = T20Print(doc.uidoc, shablons.namefile);
                    break;
                case 35:
                    fileData = T12Print(doc.uidoc, shablons.namefile);
                    break;
                case 36:
                    fileData = T36Print(doc.uidoc, shablons.namefile);
                    break;
                // Listed before 37; since order does not matter in a switch, this only affects
                // reading. Code 38 alone uses T11Print.
                case 38:
                    fileData = T11Print(doc.uidoc, shablons.namefile);
                    break;
                // Codes 37, 39, 40 and 41 pass the full shablons record to T53Print.
                case 37:
                case 39:
                case 40:
                case 41:
                    fileData = T53Print(doc.uidoc, shablons);
                    break;
                case 42:
                    fileData = T31Print(doc.uidoc, shablons.namefile);
                    break;
                case 43:
                    fileData = T39Print(doc.uidoc, shablons.namefile);
                    break;
                // Five codes, 44 to 48, use the single-document T47Print. The batch T47PrintDocs
                // is reached only from DocsPrint with 51 to 55.
                case 44:
                case 45:
                case 46:
                case 47:
                case 48:
                    fileData = T47Print(doc.uidoc, shablons.namefile);
                    break;
                case 49:
                    fileData = T49Print(doc.uidoc, shablons.namefile);
                    break;
                case 50:
                    fileData = T28Print(doc.uidoc, shablons.namefile);
                    break;
                case 56:
                    fileData = T18Print(doc.uidoc, shablons.namefile);
                    break;
                case 57:
                    fileData = T17Print(doc.uidoc, shablons.namefile);
                    break;
                case 58:
                    fileData = T103Print(doc.uidoc, shablons.namefile);
                    break;
                case 59:
                    fileData = T104Print(doc.uidoc, shablons.namefile);
                    break;
                case 60:
                    fileData = T106Print(doc.uidoc, shablons.namefile);
                    break;
                case 61:
                    fileData = T96Print(doc.uidoc, shablons.namefile);
                    break;
                case 62:
                    fileData = T107Print(doc.uidoc, shablons.namefile);
                    break;
                // Codes 63 and 97 are far apart but share T134Print. The same pairing pattern
                // holds for 64 and 98, 70 and 96, 72 and 90, 73 and 91, and 79 and 88.
                case 63:
                case 97:
                    fileData = T134Print(doc.uidoc, shablons.namefile);
                    break;
                case 64:
                case 98:
                    fileData = T135Print(doc.uidoc, shablons.namefile);
                    break;
                case 65:
                    fileData = T95Print(doc.uidoc, shablons.namefile);
                    break;
                case 66:
                    fileData = T98Print(doc.uidoc, shablons.namefile);
                    break;
                case 67:
                    fileData = T116Print(doc.uidoc, shablons.namefile);
                    break;
                // T102Print is reached from three codes: 68 and 69 here, and 109 further down.
                case 68:
                case 69:
                    fileData = T102Print(doc.uidoc, shablons.namefile);
                    break;
                case 70:
                case 96:
                    fileData = T112Print(doc.uidoc, shablons.namefile);
                    break;
                case 71:
                    fileData = T94Print(doc.uidoc, shablons.namefile);
                    break;
                case 72:
                case 90:
                    fileData = T136Print(doc.uidoc, shablons.namefile);
                    break;
                case 73:
                case 91:
                    fileData = T137Print(doc.uidoc, shablons.namefile);
                    break;
                case 74:
                    fileData = T113Print(doc.uidoc, shablons.namefile);
                    break;
                case 75:
                    fileData = T114Print(doc.uidoc, shablons.namefile);
                    break;
                case 76:
                    fileData = T108Print(doc.uidoc, shablons.namefile);
                    break;
                case 77:
                    fileData = T115Print(doc.uidoc, shablons.namefile);
                    break;
                case 78:
                    fileData = T133Print(doc.uidoc, shablons.namefile);
                    break;
                case 79:
                case 88:
                    fileData = T138Print(doc.uidoc, shablons.namefile);
                    break;
                // Code 94 sits out of numeric order among the 70s and 80s, which is harmless in a
                // switch.
                case 94:
                    fileData = T16Print(doc.uidoc, shablons.namefile);
                    break;
                case 80:
                    fileData = T97Print(doc.uidoc, shablons.namefile);
                    break;
                case 81:
                    fileData = T99Print(doc.uidoc, shablons.namefile);
                    break;
                case 82:
                    fileData = T70Print(doc.uidoc, shablons.namefile);
                    break;
                case 83:
                    fileData = T93Print(doc.uidoc, shablons.namefile);
                    break;
                case 84:
                    fileData = T92Print(doc.uidoc, shablons.namefile);
                    break;
                case 85:
                    fileData = T91Print(doc.uidoc, shablons.namefile);
                    break;
                case 86:
                    fileData = T90Print(doc.uidoc, shablons.namefile);
                    break;
                case 87:
                    fileData = T111Print(doc.uidoc, shablons.namefile);
                    break;
                case 89:
                    fileData = T88Print(doc.uidoc, shablons.namefile);
                    break;
                case 92:
                    fileData = T118Print(doc.uidoc, shablons.namefile);
                    break;
                case 93:
                    fileData = T117Print(doc.uidoc, shablons.namefile);
                    break;
                case 108:
                    fileData = T101Print(doc.uidoc, shablons.namefile);
                    break;
                // Second route into T102Print. Changing that method changes the output for 68, 69
                // and 109 together.
                case 109:
                    fileData = T102Print(doc.uidoc, shablons.namefile);
                    break;
                case 111:
                    fileData = T100Print(doc.uidoc, shablons.namefile);
                    break;
                case 112:
                    fileData = T105Print(doc.uidoc, shablons.namefile);
                    break;
                // Code 95 shares T109Print with 113.
                case 95:
                case 113:
                    fileData = T109Print(doc.uidoc, shablons.namefile);
                    break;
                case 116:
                    fileData = T71Print(doc.uidoc, shablons.namefile);
                    break;
                // Codes 100 to 103 pass the full record to T52Print, the fifth of the generators
                // that take mgo_shablons instead of a file name.
                case 100:
                case 101:
                case 102:
                case 103:
                    fileData = T52Print(doc.uidoc, shablons);
                    break;
                case 115:
                    fileData = T72Print(doc.uidoc, shablons.namefile);
                    break;
                case 117:
                    fileData = T73Print(doc.uidoc, shablons.namefile);
                    break;
                case 119:
                    fileData = T78Print(doc.uidoc, shablons.namefile);
                    break;
                case 120:
                    fileData = T79Print(doc.uidoc, shablons.namefile);
                    break;
                case 121:
                    fileData = T84Print(doc.uidoc, shablons.namefile);
                    break;
                case 122:
                    fileData = T85Print(doc.uidoc, shablons.namefile);
                    break;
                case 123:
                    fileData = T86Print(doc.uidoc, shablons.namefile);
                    break;
                case 124:
                    fileData = T87Print(doc.uidoc, shablons.namefile);
                    break;
                case 125:
                case 126:
                    fileData = T83Print(doc.uidoc, shablons.namefile);
                    break;
                case 127:
                    fileData = T76Print(doc.uidoc, shablons.namefile);
                    break;
                case 128:
                    fileData = T77Print(doc.uidoc, shablons.namefile);
                    break;
                case 129:
                    fileData = T80Print(doc.uidoc, shablons.namefile);
                    break;
                case 130:
                    fileData = T81Print(doc.uidoc, shablons.namefile);
                    break;
                case 131:
                    fileData = T74Print(doc.uidoc, shablons.namefile);
                    break;
                case 132:
                    fileData = T75Print(doc.uidoc, shablons.namefile);
                    break;
                case 133:
                    fileData = T82Print(doc.uidoc, shablons.namefile);
                    break;
                case 134:
                    fileData = T68Print(doc.uidoc, shablons.namefile);
                    break;
                case 135:
                    fileData = T69Print(doc.uidoc, shablons.namefile);
                    break;
                case 136:
                    fileData = T89Print(doc.uidoc, shablons.namefile);
                    break;
                case 137:
                    fileData = T13Print(doc.uidoc, shablons.namefile);
                    break;
                case 138:
                    fileData = T41Print(doc.uidoc, shablons.namefile);
                    break;
                case 139:
                    fileData = T122Print(doc.uidoc, shablons.namefile);
                    break;
                case 140:
                    fileData = T128Print(doc.uidoc, shablons.namefile);
                    break;
                case 141:
                    fileData = T129Print(doc.uidoc, shablons.namefile);
                    break;
                case 142:
                    fileData = T140Print(doc.uidoc, shablons.namefile);
                    break;
                case 143:
                    fileData = T141Print(doc.uidoc, shablons.namefile);
                    break;
                case 144:
                    fileData = T142Print(doc.uidoc, shablons.namefile);
                    // Highest code handled. Any tipshablon above 144 falls through with the
                    // default FileData.
                    break;
            }

            // As in DocsPrint, this runs even when fileData is still the empty default from the
            // top of the method.
            TemplatesHelper.ShowFile(fileData);

            // Always true when no exception escapes, regardless of whether a case matched.
            return true;

        }

        #region templates

        /// <summary>
        /// Reached only from DocsPrint for codes 51 to 55. A fresh data source and generator are
        /// created on each call over the current _context, and nothing is cached between calls.
        /// </summary>
        public FileData T47PrintDocs(List<mgo_doc> docs, string template)
        {
            T47GeneratorDocs gen= new T47GeneratorDocs(new T47DataSourceDocs(_context));
            return gen.Generate(docs, template);
        }

        /// <summary>
        /// Reached for code 38. Like every single-document method below, it creates a new data
        /// source over _context and a new generator, then returns what Generate produces for uidoc
        /// and the template name.
        /// </summary>
        public FileData T11Print(Guid uidoc, string template)
        {
            T11Generator gen=new T11Generator(new T11DataSource(_context));
            return gen.Generate(uidoc, template);

        }

        /// <summary>
        /// Reached for code 35.
        /// </summary>
        public FileData T12Print(Guid uidoc, string template)
        {
            T12Generator gen=new T12Generator(new T12DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 137.
        /// </summary>
        public FileData T13Print(Guid uidoc, string template)
        {
            T13Generator gen=new T13Generator(new T13DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 5.
        /// </summary>
        public FileData T14Print(Guid uidoc, string template)
        {
            T14Generator gen=new T14Generator(new T14DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 6.
        /// </summary>
        public FileData T15Print(Guid uidoc, string template)
        {
            T15Generator gen=new T15Generator(new T15DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 94.
        /// </summary>
        public FileData T16Print(Guid uidoc, string template)
        {
           T16Generator gen=new T16Generator(new T16DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 57.
        /// </summary>
        public FileData T17Print(Guid uidoc, string template)
        {
            T17Generator gen=new T17Generator(new T17DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 56.
        /// </summary>
        public FileData T18Print(Guid uidoc, string template)
        {
            T18Generator gen=new T18Generator(new T18DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 32.
        /// </summary>
        public FileData T19Print(Guid uidoc, string template)
        {
            T19Generator gen=new T19Generator(new T19DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 34.
        /// </summary>
        public FileData T20Print(Guid uidoc, string template)
        {
            T20Generator gen=new T20Generator(new T20DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 33.
        /// </summary>
        public FileData T21Print(Guid uidoc, string template)
        {
            T21Generator gen=new T21Generator(new T21DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 18.
        /// </summary>
        public FileData T22Print(Guid uidoc, string template)
        {
            T22Generator gen=new T22Generator(new T22DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 8.
        /// </summary>
        public FileData T23Print(Guid uidoc, string template)
        {
            T23Generator gen=new T23Generator(new T23DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 9.
        /// </summary>
        public FileData T24Print(Guid uidoc, string template)
        {
            T24Generator gen=new T24Generator(new T24DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 10.
        /// </summary>
        public FileData T25Print(Guid uidoc, string template)
        {
            T25Generator gen=new T25Generator(new T25DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 7.
        /// </summary>
        public FileData T26Print(Guid uidoc, string template)
        {
            T26Generator gen=new T26Generator(new T26DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 30.
        /// </summary>
        public FileData T27Print(Guid uidoc, string template)
        {
            T27Generator gen=new T27Generator(new T27DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 50.
        /// </summary>
        public FileData T28Print(Guid uidoc, string template)
        {
            T28Generator gen=new T28Generator(new T28DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 31.
        /// </summary>
        public FileData T29Print(Guid uidoc, string template)
        {
            T29Generator gen=new T29Generator(new T29DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Shared by codes 25 and 26.
        /// </summary>
        public FileData T30Print(Guid uidoc, string template)
        {
            T30Generator gen=new T30Generator(new T30DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 42.
        /// </summary>
        public FileData T31Print(Guid uidoc, string template)
        {
            T31Generator gen=new T31Generator(new T31DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 28.
        /// </summary>
        public FileData T33Print(Guid uidoc, string template)
        {
            T33Generator gen=new T33Generator(new T33DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 29.
        /// </summary>
        public FileData T34Print(Guid uidoc, string template)
        {
            T34Generator gen=new T34Generator(new T34DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 36.
        /// </summary>
        public FileData T36Print(Guid uidoc, string template)
        {
            T36Generator gen=new T36Generator(new T36DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 43.
        /// </summary>
        public FileData T39Print(Guid uidoc, string template)
        {
            T39Generator gen=new T39Generator(new T39DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 138.
        /// </summary>
        public FileData T41Print(Guid uidoc, string template)
        {
            T41Generator gen=new T41Generator(new T41DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 24.
        /// </summary>
        public FileData T42Print(Guid uidoc, string template)
        {
            T42Generator gen=new T42Generator(new T42DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 23.
        /// </summary>
        public FileData T43Print(Guid uidoc, string template)
        {
            T43Generator gen=new T43Generator(new T43DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 1.
        /// </summary>
        public FileData T44Print(Guid uidoc, string template)
        {
            T44Generator gen=new T44Generator(new T44DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 2.
        /// </summary>
        public FileData T45Print(Guid uidoc, string template)
        {
            T45Generator gen=new T45Generator(new T45DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Shared by codes 20, 21, 22 and 27.
        /// </summary>
        public FileData T46Print(Guid uidoc, string template)
        {
            T46Generator gen=new T46Generator(new T46DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Shared by codes 44 to 48. It takes one uidoc, unlike T47PrintDocs, which takes a list.
        /// </summary>
        public FileData T47Print(Guid uidoc, string template)
        {
            T47Generator gen=new T47Generator(new T47DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 19.
        /// </summary>
        public FileData T48Print(Guid uidoc, string template)
        {
            T48Generator gen=new T48Generator(new T48DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 49.
        /// </summary>
        public FileData T49Print(Guid uidoc, string template)
        {
            T49Generator gen=new T49Generator(new T49DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 4.
        /// </summary>
        public FileData T50Print(Guid uidoc, string template)
        {
            T50Generator gen=new T50Generator(new T50DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 3.
        /// </summary>
        public FileData T51Print(Guid uidoc, string template)
        {
            T51Generator gen=new T51Generator(new T51DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for codes 100 to 103. It passes the whole mgo_shablons record to Generate rather
        /// than its namefile.
        /// </summary>
        public FileData T52Print(Guid uidoc, mgo_shablons shablons)
        {
            T52Generator gen=new T52Generator(new T52DataSource(_context));
            return gen.Generate(uidoc, shablons);
        }

        /// <summary>
        /// Reached for codes 37, 39, 40 and 41, with the whole record passed on.
        /// </summary>
        public FileData T53Print(Guid uidoc, mgo_shablons shablons)
        {
           T53Generator gen=new T53Generator(new T53DataSource(_context));
            return gen.Generate(uidoc, shablons);
        }

        /// <summary>
        /// Reached for codes 11 and 12, with the whole record passed on.
        /// </summary>
        public FileData T54Print(Guid uidoc, mgo_shablons shablons)
        {
            T54Generator gen=new T54Generator(new T54DataSource(_context));
            return gen.Generate(uidoc, shablons);
        }

        /// <summary>
        /// Reached for codes 13, 14 and 15, with the whole record passed on.
        /// </summary>
        public FileData T55Print(Guid uidoc, mgo_shablons shablons)
        {
            T55Generator gen=new T55Generator(new T55DataSource(_context));
            return gen.Generate(uidoc, shablons);
        }

        /// <summary>
        /// Reached for codes 16 and 17, with the whole record passed on.
        /// </summary>
        public FileData T56Print(Guid uidoc, mgo_shablons shablons)
        {
            T56Generator gen=new T56Generator(new T56DataSource(_context));
            return gen.Generate(uidoc, shablons);
        }

        /// <summary>
        /// Reached for code 139.
        /// </summary>
        public FileData T122Print(Guid uidoc, string template)
        {
            T122Generator gen=new T122Generator(new T122DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 140.
        /// </summary>
        public FileData T128Print(Guid uidoc, string template)
        {
            T128Generator gen=new T128Generator(new T128DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        
        /// <summary>
        /// Reached for code 141.
        /// </summary>
        public FileData T129Print(Guid uidoc, string template)
        {
            T129Generator gen=new T129Generator(new T129DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        
        /// <summary>
        /// Reached for code 142.
        /// </summary>
        public FileData T140Print(Guid uidoc, string template)
        {
            T140Generator gen=new T140Generator(new T140DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        
        /// <summary>
        /// Reached for code 143.
        /// </summary>
        public FileData T141Print(Guid uidoc, string template)
        {
            T141Generator gen=new T141Generator(new T141DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        
        /// <summary>
        /// Reached for code 144, the highest code DocPrint handles.
        /// </summary>
        public FileData T142Print(Guid uidoc, string template)
        {
            T142Generator gen=new T142Generator(new T142DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        /// <summary>
        /// Reached for code 134.
        /// </summary>
        public FileData T68Print(Guid uidoc, string template)
        {
            
            T68Generator gen=new T68Generator(new T68DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 135.
        /// </summary>
        public FileData T69Print(Guid uidoc, string template)
        {
            
            T69Generator gen=new T69Generator(new T69DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 82.
        /// </summary>
        public FileData T70Print(Guid uidoc, string template)
        {
           
            T70Generator gen=new T70Generator(new T70DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 116.
        /// </summary>
        public FileData T71Print(Guid uidoc, string template)
        {
            
            T71Generator gen=new T71Generator(new T71DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 115.
        /// </summary>
        public FileData T72Print(Guid uidoc, string template)
        {
            
            T72Generator gen=new T72Generator(new T72DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 117.
        /// </summary>
        public FileData T73Print(Guid uidoc, string template)
        {
            
            T73Generator gen=new T73Generator(new T73DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 131.
        /// </summary>
        public FileData T74Print(Guid uidoc, string template)
        {
            
            T74Generator gen=new T74Generator(new T74DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 132.
        /// </summary>
        public FileData T75Print(Guid uidoc, string template)
        {
            
            T75Generator gen=new T75Generator(new T75DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 127.
        /// </summary>
        public FileData T76Print(Guid uidoc, string template)
        {
            
            T76Generator gen=new T76Generator(new T76DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 128.
        /// </summary>
        public FileData T77Print(Guid uidoc, string template)
        {
            
            T77Generator gen=new T77Generator(new T77DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 119.
        /// </summary>
        public FileData T78Print(Guid uidoc, string template)
        {
            
            T78Generator gen=new T78Generator(new T78DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 120.
        /// </summary>
        public FileData T79Print(Guid uidoc, string template)
        {
            
            T79Generator gen=new T79Generator(new T79DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 129.
        /// </summary>
        public FileData T80Print(Guid uidoc, string template)
        {
            
            T80Generator gen=new T80Generator(new T80DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 130.
        /// </summary>
        public FileData T81Print(Guid uidoc, string template)
        {
            
            T81Generator gen=new T81Generator(new T81DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 133.
        /// </summary>
        public FileData T82Print(Guid uidoc, string template)
        {
            
            T82Generator gen=new T82Generator(new T82DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Shared by codes 125 and 126.
        /// </summary>
        public FileData T83Print(Guid uidoc, string template)
        {
            
            T83Generator gen=new T83Generator(new T83DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 121.
        /// </summary>
        public FileData T84Print(Guid uidoc, string template)
        {
            
            T84Generator gen=new T84Generator(new T84DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 122.
        /// </summary>
        public FileData T85Print(Guid uidoc, string template)
        {
            
            T85Generator gen=new T85Generator(new T85DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 123.
        /// </summary>
        public FileData T86Print(Guid uidoc, string template)
        {
            
            T86Generator gen=new T86Generator(new T86DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 124.
        /// </summary>
        public FileData T87Print(Guid uidoc, string template)
        {
            
            T87Generator gen=new T87Generator(new T87DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 89.
        /// </summary>
        public FileData T88Print(Guid uidoc, string template)
        {
            
            T88Generator gen=new T88Generator(new T88DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 136.
        /// </summary>
        public FileData T89Print(Guid uidoc, string template)
        {
            
            T89Generator gen=new T89Generator(new T89DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 86.
        /// </summary>
        public FileData T90Print(Guid uidoc, string template)
        {
            
            T90Generator gen=new T90Generator(new T90DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 85.
        /// </summary>
        public FileData T91Print(Guid uidoc, string template)
        {
            
            T91Generator gen=new T91Generator(new T91DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 84.
        /// </summary>
        public FileData T92Print(Guid uidoc, string template)
        {
            
            T92Generator gen=new T92Generator(new T92DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 83.
        /// </summary>
        public FileData T93Print(Guid uidoc, string template)
        {
            
            T93Generator gen=new T93Generator(new T93DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 71.
        /// </summary>
        public FileData T94Print(Guid uidoc, string template)
        {
         
            T94Generator gen=new T94Generator(new T94DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 65.
        /// </summary>
        public FileData T95Print(Guid uidoc, string template)
        {
            
            T95Generator gen=new T95Generator(new T95DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 61.
        /// </summary>
        public FileData T96Print(Guid uidoc, string template)
        {
           
            T96Generator gen=new T96Generator(new T96DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 80.
        /// </summary>
        public FileData T97Print(Guid uidoc, string template)
        {
            
            T97Generator gen=new T97Generator(new T97DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 66.
        /// </summary>
        public FileData T98Print(Guid uidoc, string template)
        {
            
            T98Generator gen=new T98Generator(new T98DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 81.
        /// </summary>
        public FileData T99Print(Guid uidoc, string template)
        {
            
            T99Generator gen=new T99Generator(new T99DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 111.
        /// </summary>
        public FileData T100Print(Guid uidoc, string template)
        {
            
            T100Generator gen=new T100Generator(new T100DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 108.
        /// </summary>
        public FileData T101Print(Guid uidoc, string template)
        {
            
            T101Generator gen=new T101Generator(new T101DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Shared by codes 68, 69 and 109.
        /// </summary>
        public FileData T102Print(Guid uidoc, string template)
        {
            
            T102Generator gen=new T102Generator(new T102DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 58.
        /// </summary>
        public FileData T103Print(Guid uidoc, string template)
        {
            
            T103Generator gen=new T103Generator(new T103DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 59.
        /// </summary>
        public FileData T104Print(Guid uidoc, string template)
        {
            
            T104Generator gen=new T104Generator(new T104DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 112.
        /// </summary>
        public FileData T105Print(Guid uidoc, string template)
        {
           
            T105Generator gen=new T105Generator(new T105DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 60.
        /// </summary>
        public FileData T106Print(Guid uidoc, string template)
        {
            
            T106Generator gen=new T106Generator(new T106DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 62.
        /// </summary>
        public FileData T107Print(Guid uidoc, string template)
        {
            
            T107Generator gen=new T107Generator(new T107DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 76.
        /// </summary>
        public FileData T108Print(Guid uidoc, string template)
        {
            
            T108Generator gen=new T108Generator(new T108DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Shared by codes 95 and 113.
        /// </summary>
        public FileData T109Print(Guid uidoc, string template)
        {
            
            T109Generator gen=new T109Generator(new T109DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 87.
        /// </summary>
        public FileData T111Print(Guid uidoc, string template)
        {
            
            T111Generator gen=new T111Generator(new T111DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Shared by codes 70 and 96.
        /// </summary>
        public FileData T112Print(Guid uidoc, string template)
        {
            
            T112Generator gen=new T112Generator(new T112DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 74.
        /// </summary>
        public FileData T113Print(Guid uidoc, string template)
        {
            
            T113Generator gen=new T113Generator(new T113DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 75.
        /// </summary>
        public FileData T114Print(Guid uidoc, string template)
        {
            
            T114Generator gen=new T114Generator(new T114DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 77.
        /// </summary>
        public FileData T115Print(Guid uidoc, string template)
        {
           
            T115Generator gen=new T115Generator(new T115DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 67.
        /// </summary>
        public FileData T116Print(Guid uidoc, string template)
        {
            
            T116Generator gen=new T116Generator(new T116DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 93.
        /// </summary>
        public FileData T117Print(Guid uidoc, string template)
        {
            
            T117Generator gen=new T117Generator(new T117DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 92.
        /// </summary>
        public FileData T118Print(Guid uidoc, string template)
        {
            
            T118Generator gen=new T118Generator(new T118DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Reached for code 78.
        /// </summary>
        public FileData T133Print(Guid uidoc, string template)
        {
           
            T133Generator gen=new T133Generator(new T133DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Shared by codes 63 and 97.
        /// </summary>
        public FileData T134Print(Guid uidoc, string template)
        {
            
            T134Generator gen=new T134Generator(new T134DataSource(_context));
            return gen.Generate(uidoc, template);
        }
         /// <summary>
         /// Shared by codes 64 and 98.
         /// </summary>
         public FileData T135Print(Guid uidoc, string template)
        {
            
            T135Generator gen=new T135Generator(new T135DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Shared by codes 72 and 90.
        /// </summary>
        public FileData T136Print(Guid uidoc, string template)
        {
            
            T136Generator gen=new T136Generator(new T136DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Shared by codes 73 and 91.
        /// </summary>
        public FileData T137Print(Guid uidoc, string template)
        {
            
            T137Generator gen=new T137Generator(new T137DataSource(_context));
            return gen.Generate(uidoc, template);
        }
        /// <summary>
        /// Shared by codes 79 and 88.
        /// </summary>
        public FileData T138Print(Guid uidoc, string template)
        {
           
            T138Generator gen=new T138Generator(new T138DataSource(_context));
            return gen.Generate(uidoc, template);
        }

        #endregion

        /// <summary>
        /// Builds a file name from the template's namedoc, the document's GetDocSND value and the
        /// current short time. The whole string goes through PathHelper.ClearStringForFileName with
        /// "_" as its second argument before it is returned.
        /// </summary>
        public string GetFileNameFull(mgo_doc doc, mgo_shablons shablons)
        {
            // Empty, so Path.Combine returns fileName as it is and the result carries no directory
            // part.
            string path = "";
            // Uses the current culture's short time format. For namedoc "Act", a GetDocSND result
            // of "12" and 14:05 on a 24-hour culture, the raw string is "Act 12 14:05.docx" before
            // cleaning. Two calls in the same minute for the same document give the same name.
            string fileName = PathHelper.ClearStringForFileName(shablons.namedoc + " " +
                                                                doc.GetDocSND() + 
                                                                " " + DateTime.Now.ToShortTimeString() +
                                                                 ".docx","_");
            // Path.Combine skips an empty first segment, so this yields the cleaned name with no
            // directory prefix.
            return Path.Combine(path, fileName);
        }
    }
}
