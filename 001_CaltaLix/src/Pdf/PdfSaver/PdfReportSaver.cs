/*
 * Builds a multi-page PDF inspection report from a ReportModel by drawing text, images, defect
 * tables and comment boxes through an IPdf instance. CreateReport is the only public entry. It
 * opens the document, then calls the page methods in a fixed sequence, and the order of those
 * calls is the page order of the output. Each page method first asks CreateAndFillHeaderPage for a
 * new page headed by its category and draws nothing if that category is disabled. A long photo
 * field is split across consecutive pages by giving DrawImages different start and count windows.
 * Photo progress is shared instance state: DrawImages and DrawScreenshots increment
 * CurrentPhotoCount, which raises OnProgressChanged as a percentage of the total counted at the
 * start of CreateReport.
 */
using System.Diagnostics;
using System.Drawing;
using CaltaLix.Data.Defects;
using CaltaLix.Data.Lang;
using CaltaLix.Helpers;
using CaltaLix.Interfaces;
using CaltaLix.Models.Category;
using CaltaLix.Models.Field;
using CaltaLix.Models.Field.FieldsConstarains;
using CaltaLix.Models.Report;
using Newtonsoft.Json;

namespace CaltaLix.Pdf.PdfSaver
{
    public class PdfReportSaver(): PdfBase, IPdfReportSaver
    {
        /// <summary>
        /// Placeholder photo that DrawImages and CreateFirstPage use to fill slots when IsAllFields
        /// is true.
        /// </summary>
        private const string PhotoExample = @"wwwroot/img/reportPhoto.jpg";
        /// <summary>
        /// Placeholder that DrawScreenshots uses to fill slots when IsAllFields is true.
        /// </summary>
        private const string PhotoExampleScreenshot = @"wwwroot/img/reportPhoto1.jpg";
        /// <summary>
        /// Left margin on the x axis. It is shared by labels, the table borders, comment boxes and
        /// the first photo column.
        /// </summary>
        private const int StartX = 6;

        /// <summary>
        /// When true, empty values and missing photos are filled with placeholders so that every
        /// slot on every page gets drawn.
        /// </summary>
        private static bool IsAllFields { get; }

        /// <summary>
        /// Photo total set once per CreateReport. It is the denominator of the progress percentage.
        /// </summary>
        private int _totalPhotoCount = 0;
        private int _currentPhotoCount = 0;

        /// <summary>
        /// Each assignment raises OnProgressChanged with a percentage. For example, 3 of 12 photos
        /// gives 25. Math.Max(1, ...) keeps the division defined when the total is 0. The result is
        /// not clamped, so drawn placeholders or screenshots outside the counted total can push it
        /// past 100.
        /// </summary>
        private int CurrentPhotoCount
        {
            get { return _currentPhotoCount; }
            set
            {
                _currentPhotoCount = value;
                OnProgressChanged?.Invoke(this, (int)(100.0*CurrentPhotoCount/Math.Max(1,_totalPhotoCount)));
            }
        }

        /// <summary>
        /// Set from pdf.Result after the document is saved. It stays uninitialised until
        /// CreateReport finishes.
        /// </summary>
        public string ReportError { get; private set; } = null!;
        public event EventHandler<int>? OnProgressChanged;

        /// <summary>
        /// Draws a grid with one row per defect unit of the field and one column per distinct
        /// option name, then marks selected options with "X". ref yStart passes the vertical cursor
        /// in and hands back the position 10 units below the table. Header text sits in a 12-unit
        /// band above the rows. Example: with yStart 29 and two defects, the rows start at 41 and
        /// 48, and yEnd is 55.
        /// </summary>
        private static void DrawDefectTable(IPdf pdf, ReportModel reportModel, FieldModel field, ref double yStart)
        {
            var defects = ReportInitializer.GetDefectsByField(field.FieldId);
                
            var columnX = new Dictionary<string, double>();
            var rowY = new Dictionary<DefectUnit, double>();
            // Every defect yields the same deserialised header list, and Distinct collapses the
            // copies to one. With no defects, the header is empty. A null or missing JSON value
            // falls back to an empty list.
            var header = defects
                .SelectMany(_ => JsonConvert.DeserializeObject<List<string>>(reportModel[FieldId.BodyDefectsRu] ?? "") ?? new List<string>())
                .Distinct()
                .ToArray();
            
            var yRowStart = yStart;
            double maxWidth = 0;
            yRowStart += 12;
            var y = yRowStart;
            var step = 7;
            // Draws the row names first so the widest name is known before the column positions
            // are fixed. Each name's baseline, 5.5 below the row top, is kept in rowY so the X
            // marks line up with it.
            foreach (var defect in defects)
            {
                var nameWidth = pdf.DrawString(Font12, StartX, yRowStart + 5.5, defect.GetName(NameTarget.Report));
                rowY[defect] = yRowStart + 5.5;
                if (nameWidth > maxWidth)
                    maxWidth = nameWidth;
                yRowStart += step;
            }

            var yEnd = yRowStart; 
            double xStart = StartX;

            pdf.DrawString(Font12, xStart, yStart + step, "Элемент"); 
            // The first column is as wide as the widest row name. Example: a width of 30 places
            // the first separator at x 39.
            xStart += maxWidth;

            // Стартовая линия 
            pdf.DrawLine(StartX, yStart, StartX, yEnd, Color.Black, 1);

            // Each column puts a separator 3 units right of the cursor and text 4 units right of
            // it. The X position is the centre of the text. Example: cursor 36, text width 20
            // gives a line at 39, text at 40, centre 50, and the next cursor at 60.
            foreach (var text in header)
            {
                //Х <= 210
                pdf.DrawLine(xStart + 3, yStart, xStart + 3, yEnd, Color.Black, 1);
                xStart += 4;

                var headerWidth = 0d;
                double headerY = 5;
                // Multi-word headers are stacked one word per line, 5 units apart. The column
                // width is then the widest word, not the whole phrase.
                if (text.Contains(' '))
                {
                    var strings = text.Split(' ');
                    foreach (var s in strings)
                    {
                        var width = pdf.DrawString(Font12, xStart, yStart + headerY, s);
                        headerY += 5;
                        if (width > headerWidth)
                            headerWidth = width;
                    }
                }
                else
                    headerWidth = pdf.DrawString(Font12, xStart, yStart + headerY, text);

                columnX[text] = xStart + headerWidth / 2;
                xStart += headerWidth;
            }

            pdf.DrawLine(xStart + 3, yStart, xStart + 3, yEnd, Color.Black, 1);
            pdf.DrawLine(StartX, yEnd, xStart + 3, yEnd, Color.Black, 1);

            // Draws one horizontal line at the top of each row, starting from the first row's top.
            // The table's top and bottom borders are drawn separately.
            foreach (var _ in defects)
            {
                pdf.DrawLine(StartX, y, xStart + 3, y, Color.Black, 1);
                y += step;
            }

            pdf.DrawLine(StartX, yStart, xStart + 3, yStart, Color.Black, 1);

            // Only options whose name matches a header column get a mark. Selected options with
            // other names are ignored. rowY must contain the defect's unit, because the dictionary
            // indexer throws for a unit that was not among the drawn rows.
            var defs = field.GetDefects().Where(z => z.Values.Any(x => x.Selected));
            foreach (var defect in defs)
            {
                foreach (var option in defect.Values.Where(z => z.Selected))
                {
                    if (columnX.ContainsKey(option.Name))
                    {
                        pdf.DrawString(Font14B, columnX[option.Name] - 1, rowY[defect.DefectUnit],
                            "X");
                    }
                }
            }

            yStart = yEnd + 10;
        }

        /// <summary>
        /// Variant of the defect grid whose column headers are rotated 90 degrees and whose columns
        /// have a fixed width. Horizontal lines end at xHead. As in DrawDefectTable, yStart comes
        /// back 10 units below the table.
        /// </summary>
        private static void DrawOptikaDefectTable(
            IPdf pdf, 
            ReportModel reportModel,
            FieldModel field, 
            ref double yStart
            )
        {
            var xHead = 131.5;

            var defects = ReportInitializer.GetDefectsByField(field.FieldId);
                
            var columnX = new Dictionary<string, double>();
            var rowY = new Dictionary<DefectUnit, double>();
            var header = defects
                .SelectMany(_ => JsonConvert.DeserializeObject<List<string>>(reportModel[FieldId.OptikaDefectsLampRu] ?? "") ?? new List<string>())
                .Distinct()
                .ToArray();

            double headerYMax = 0;
            // Measures each rotated header by drawing it off-page at (-100, -100). The largest
            // width becomes the height of the header band, plus 3 units of padding.
            foreach (var s in header)
            {
                var width = pdf.DrawString(Font12, -100, -100, s, false, 90);
                if (width > headerYMax)
                    headerYMax = width;
            }

            headerYMax += 3;


            var yRowStart = yStart;
            pdf.DrawLine(StartX, yRowStart, xHead, yRowStart, Color.Black, 1);

            // Subtracting 7 here cancels the first +7 in the loop, so the first row line falls
            // exactly at yStart + headerYMax. Example: yStart 22 and headerYMax 23 put it at 45,
            // with the name at 50.5 and rowY at 52.
            yRowStart += headerYMax - 7;
            double maxWidth = 0;

            foreach (var defect in defects)
            {
                yRowStart += 7;
                pdf.DrawLine(StartX, yRowStart, xHead, yRowStart, Color.Black, 1);

                var nameWidth = pdf.DrawString(Font12, 7, yRowStart + 5.5, defect.GetName(NameTarget.Report));
                // rowY stores the row's bottom line, not the text baseline. The mark is later
                // drawn 2 units above it.
                rowY[defect] = yRowStart + 7;
                if (nameWidth > maxWidth)
                    maxWidth = nameWidth;
            }

            yRowStart += 7;
            pdf.DrawLine(StartX, yRowStart, xHead, yRowStart, Color.Black, 1);

            var yEnd = yRowStart; 
            var xStart = 7.0;

            pdf.DrawString(Font12, xStart, yStart - 2 + headerYMax, "Элемент"); 
            xStart += maxWidth;

            // Стартовая линия 
            pdf.DrawLine(StartX, yStart, StartX, yEnd, Color.Black, 1);

            foreach (var text in header)
            {
                //Х <= 210
                pdf.DrawLine(xStart + 3, yStart, xStart + 3, yEnd, Color.Black, 1);
                xStart += 4;

                // Rotated text is anchored 4 units further right than the column start. Every
                // column gets the same width of 4, whatever the text length.
                pdf.DrawString(Font12, xStart + 4, yStart - 1 + headerYMax, text, false, 90);
                double width = 4; 

                columnX[text] = xStart + width / 2;
                xStart += width;
            }

            pdf.DrawLine(xStart + 3, yStart, xStart + 3, yEnd, Color.Black, 1);

            var defs = field.GetDefects().Where(z => z.Values.Any(x => x.Selected));
            foreach (var defect in defs)
            {
                foreach (var option in defect.Values.Where(z => z.Selected))
                {
                    if (columnX.ContainsKey(option.Name))
                    {
                        pdf.DrawString(Font14B, columnX[option.Name] - 1, rowY[defect.DefectUnit] - 2,
                            "X");
                    }
                }
            }

            yStart = yEnd + 10;
        }

        /// <summary>
        /// Draws a label and its value on one baseline, with the value at a fixed x, so several
        /// calls at equal xValue form two aligned columns.
        /// </summary>
        private static void DrawStringField(IPdf pdf, double xHeader, double y, double xValue, FieldModel field, PdfFont font)
        {
            var value = field.GetFieldValueString();
            if (string.IsNullOrWhiteSpace(value) && IsAllFields)
                value = "IsNullOrWhiteSpace";
            pdf.DrawString(font, xHeader, y, field.FieldId.GetName(NameTarget.Report));
            pdf.DrawString(font, xValue, y, value);
        }

        /// <summary>
        /// Places the value 2 units after the measured label width instead of at a fixed x.
        /// DrawScreenshots uses it for titles above each column.
        /// </summary>
        private static void DrawStringFieldAutoValuePosition(IPdf pdf, double xHeader, double y, FieldModel field, PdfFont font)
        {
            var value = field.GetFieldValueString();
            if (string.IsNullOrWhiteSpace(value) && IsAllFields)
                value = "Есть";
            var xValue = pdf.DrawString(font, xHeader, y, field.FieldId.GetName(NameTarget.Report));
            pdf.DrawString(font, xHeader + 2 + xValue, y, value);
        }

        private static void DrawHeader(IPdf pdf, double x, CategoryType categoryType)
        {
            pdf.DrawString(Font14B, x, 15, categoryType.GetName(NameTarget.Report));
        }

        /// <summary>
        /// Draws a label, a 190-wide box starting 3 units below it, and the field text wrapped
        /// inside an inset frame 5 units shorter than the box. Only the placeholder assignment
        /// depends on the condition. DrawTextFrame runs on every call.
        /// </summary>
        private static void DrawComment(IPdf pdf, IField fieldModel, double y, double height)
        {
            pdf.DrawString(Font11, StartX, y, fieldModel.FieldId.GetName(NameTarget.Report));
            pdf.DrawRectangle(StartX, y + 3, 190, height);
            var text = fieldModel.Value;
            if (string.IsNullOrEmpty(text) && IsAllFields)
                text = "text text text text text text text text text " +
                       "\r\ntext text text text text text text text ";
                pdf.DrawTextFrame(Font11, 8, y + 8, 188, height - 5, text!);
        }

        /// <summary>
        /// Gate used by every page method except the first page. A disabled category returns false
        /// before any page is added, so the caller leaves that page out entirely.
        /// </summary>
        private static bool CreateAndFillHeaderPage(IPdf pdf, CategoryType categoryType)
        {
            if (!Categories.IsCategoryTypeEnabled(categoryType))
                return false;

            pdf.AddEmptyPage();
            DrawHeader(pdf, StartX, categoryType);
            return true;
        }
        
        /// <summary>
        /// Lays photos of one field in rows of three columns, each 59 wide, at x 6, 66 and 126,
        /// under a title line. It returns the y below the last row plus a 5-unit gap. start and
        /// count select a window of the photo list, which is how pages share one field. For
        /// example, Page4 takes indexes 0 to 11 and Page5 takes 12 to 23.
        /// </summary>
        private async Task<double> DrawImages(double y, IPdf pdf, FieldModel field, ReportModel report, int start = 0, int count = int.MaxValue)
        {
            pdf.DrawString(Font14B, StartX, y, field.FieldId.GetName(NameTarget.Report));
            y += 3;

            var position = 0;
            double maxItemHeight = 0;
            
            // The title is drawn even when the window is empty, in which case the method only
            // advances y by 8.
            var photoSet = field.GetFromJson()
                .Select(z => Path.Combine(PathHelper.GetReportPhotosFolder(report.UniqueId), $"{field.FieldId}/", z)).Skip(start).Take(count).ToList();
            if (IsAllFields)
                while (photoSet.Count < PhotosConstrains.MaxPhotoCount(field.FieldId) && photoSet.Count < count)
                    photoSet.Add(PhotoExample);


            foreach (var photo in photoSet)
            {
                // The counter is raised before drawing, so photos that DrawImage skips with null
                // still count toward progress.
                CurrentPhotoCount += 1;
                int positionX;
                switch (position)
                {
                    case 0:
                        positionX = StartX;
                        break; 
                    case 1:
                        positionX = 66;
                        break;
                    case 2:
                        positionX = 126;
                        break;
                    default:
                        positionX = 0;
                        break;
                }

                double? maxItemHeightOne = pdf.DrawImage(photo, positionX, y, 59, report.UniqueId);
                if (maxItemHeightOne is null)
                    continue;
                // A negative result means the photo did not fit. A new page is opened and the
                // photo is redrawn at the top left, with x 6 and y 40. maxItemHeight is not
                // reset, so the tallest photo from the earlier page can still decide the first
                // row's spacing here.
                if (maxItemHeightOne is < 0)
                {
                    y = 40;
                    positionX = StartX;
                    position = 0;
                    pdf.AddEmptyPage();
                    maxItemHeightOne = pdf.DrawImage(photo, positionX, y, 59, report.UniqueId);
                }
                if (maxItemHeightOne > maxItemHeight)
                    maxItemHeight = maxItemHeightOne.Value;

                // After the third column, the row advances by its tallest image plus 1 and the
                // height is reset for the next row.
                position++;
                if (position > 2)
                {
                    position = 0;
                    y += maxItemHeight + 1;
                    maxItemHeight = 0;
                }
            }

            y += maxItemHeight;
            y += 5; //Отступ после фото
            return y;
        }

        /// <summary>
        /// Draws screenshots side by side in two columns, each 86 wide, at x 15 and 105, with a
        /// title 3 units above each image. y is never advanced, so all images share one row.
        /// positionStart lets two calls fill the left and right columns at the same height, as
        /// Page16 and Page17 do. Positions past 1 fall back to x 0.
        /// </summary>
        private async Task DrawScreenshots(IPdf pdf, double y, FieldModel field, ReportModel report, int positionStart = 0, FieldModel? fieldTitle = null)
        {
            var photoSet = field.GetFromJson()
                .Select(z => Path.Combine(PathHelper.GetReportPhotosFolder(report.UniqueId), $"{field.FieldId}/", z)).ToList();
            if (IsAllFields)
                while (photoSet.Count < PhotosConstrains.MaxPhotoCount(field.FieldId))
                    photoSet.Add(PhotoExampleScreenshot);

            var position = positionStart;
            foreach (var photo in photoSet)
            {
                CurrentPhotoCount += 1;
                // Missing files are skipped without using up a column position. They are still
                // counted in progress.
                if (!File.Exists(photo))
                    continue;
                int positionX;
                switch (position)
                {
                    case 0:
                        positionX = 15;
                        break;
                    case 1:
                        positionX = 105;
                        break;
                    default:
                        positionX = 0;
                        break;
                }

                // With a title field, the column heading shows that field's label and value.
                // Otherwise it shows the photo field's own label.
                if (fieldTitle != null)
                    DrawStringFieldAutoValuePosition(pdf, positionX, y, fieldTitle, Font12);
                else
                    pdf.DrawString(Font12, positionX, y,
                        field.FieldId.GetName(NameTarget.Report));
                pdf.DrawImage(photo, positionX, y + 3, 86, report.UniqueId);
                position++;
            }
        }


        /// <summary>
        /// Runs the whole report. It counts the photos of PhotoInline fields to size the progress,
        /// draws every page in a fixed order while logging each page's elapsed milliseconds, then
        /// saves to a new MemoryStream before closing the document.
        /// </summary>
        public async Task<MemoryStream?> CreateReport(ReportModel report, IPdf pdf, string expertName)
        {
            // Only fields whose input type is PhotoInline count toward the total, and each
            // contributes the length of its stored JSON list.
            _totalPhotoCount = report.Fields.Where(z => z.InputType() == FieldInputType.PhotoInline).Sum(z => z.GetFromJson().Count());
            // Assigning through the property resets progress and reports it at once, before any
            // page is drawn.
            CurrentPhotoCount = 0;
            
            var sw = Stopwatch.StartNew();
            pdf.CreateDocument();

            //Первая страница
            await CreateFirstPage(pdf, report, expertName);
            Console.WriteLine("Page 1, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();
            
            await Page2(pdf, report);
            Console.WriteLine("Page 2, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();
            
            await Page2_1(pdf, report);
            Console.WriteLine("Page2_1 2, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            Page3(pdf, report);
            Console.WriteLine("Page 3, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page3_1(pdf, report);
            Console.WriteLine("Page 3_1, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page3_2(pdf, report);
            Console.WriteLine("Page 3_2, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page4(pdf, report);
            Console.WriteLine("Page 4, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page5(pdf, report);
            Console.WriteLine("Page 5, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page6(pdf, report);
            Console.WriteLine("Page 6, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page7(pdf, report);
            Console.WriteLine("Page 7, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            Page7_1(pdf, report);
            Console.WriteLine("Page 7_1, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page8(pdf, report);
            Console.WriteLine("Page 8, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page9(pdf, report);
            Console.WriteLine("Page 9, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page10(pdf, report);
            Console.WriteLine("Page 10, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page10_1(pdf, report);
            Console.WriteLine("Page10_1, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page11(pdf, report);
            Console.WriteLine("Page 11, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page12(pdf, report);
            Console.WriteLine("Page 12, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page13(pdf, report);
            Console.WriteLine("Page 13, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page13_1(pdf, report);
            Console.WriteLine("Page13_1, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page14(pdf, report);
            Console.WriteLine("Page 14, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page15(pdf, report);
            Console.WriteLine("Page 15, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page16(pdf, report);
            Console.WriteLine("Page 16, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page17(pdf, report);
            Console.WriteLine("Page 17, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page18(pdf, report);
            Console.WriteLine("Page 18, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page19(pdf, report);
            Console.WriteLine("Page 19, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page20(pdf, report);
            Console.WriteLine("Page 20, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page21(pdf, report);
            Console.WriteLine("Page 21, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page22(pdf, report);
            Console.WriteLine("Page 22, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            Page23(pdf, report);
            Console.WriteLine("Page 23, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page25(pdf, report);
            Console.WriteLine("Page 25, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            await Page26(pdf, report);
            Console.WriteLine("Page 26, duration:" + sw.ElapsedMilliseconds);
            sw.Restart();

            // Save must run before Close. ReportError is read only after both calls.
            var ms = new MemoryStream();
            pdf.Save(ms);
            pdf.Close();
            ReportError = pdf.Result;
            return ms;
        }

        /// <summary>
        /// Second page of SuspensionShort photos, drawn only when the field has at least 10 photos.
        /// It shows up to 9 photos from index 12, then the comment. With 10 or 11 photos, Skip(12)
        /// leaves nothing, so this page carries only the title and the comment.
        /// </summary>
        private async Task Page26(IPdf pdf, ReportModel report)
        {
            var field = report.GetFieldModel(FieldId.SuspensionShortPhoto);
            if(field is null)
                return;
            if(field is not null && field.GetFromJson().Count() < 10)
                return;
            if(!CreateAndFillHeaderPage(pdf, CategoryType.SuspensionShort))
                return;
            var yStart = 22.0;
            
            yStart = await DrawImages(yStart, pdf, field, report, 12, 9);

            var comment = report.GetFieldModel(FieldId.SuspensionShortPhotoComment);
            DrawComment(pdf, comment, yStart, 40);
        }

        /// <summary>
        /// First page of SuspensionShort photos, indexes 0 to 11. The header page is added before
        /// the field is checked for null. The comment goes here only when there are fewer than 10
        /// photos, which mirrors the threshold in Page26.
        /// </summary>
        private async Task Page25(IPdf pdf, ReportModel report)
        {
            if (!CreateAndFillHeaderPage(pdf, CategoryType.SuspensionShort))
                return;

            var field = report.GetFieldModel(FieldId.SuspensionShortPhoto);
            if (field is null)
                return;
            var yStart = 22.0;
            
            yStart = await DrawImages(yStart, pdf, field, report, 0, 12);

            if (field is not null && field.GetFromJson().Count() < 10)
            {
                var comment = report.GetFieldModel(FieldId.SuspensionShortPhotoComment);
                DrawComment(pdf, comment, yStart, 40);
            }
        }

        /// <summary>
        /// Lists the remaining Suspension fields, skipping the five photo fields drawn on earlier
        /// pages. Each ordinary field takes a 6-unit line at x 15, with its value at x 100.
        /// </summary>
        private void Page23(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;

            if (!CreateAndFillHeaderPage(pdf, CategoryType.Suspension))
                return;
            
            var fields = report.GetFieldsByCategoryOrdered(CategoryType.Suspension);
            foreach (var field in fields)
            {
                if (field.FieldId is FieldId.PhotoDiskBrake or FieldId.PhotoDamper or FieldId.PhotoSilentFrontArm or FieldId.SilentRearPhoto or FieldId.SuspensionPhoto)
                    continue;
                // Any field whose report label contains "коммент" (matched case-insensitively with
                // the current culture) is drawn as a 25-high comment box, and the cursor advances
                // by 35.
                if(field.FieldId.GetName(NameTarget.Report).Contains("коммент", StringComparison.CurrentCultureIgnoreCase))
                {
                    DrawComment(pdf, field, yStart, 25);
                    yStart += 35;
                    continue;
                }

                DrawStringField(pdf, 15, yStart, 100, field, Font12);
                yStart += 6;
            }
        }

        /// <summary>
        /// SuspensionPhoto indexes 18 to 29 continue the sequence started in Page20 and Page21.
        /// </summary>
        private async Task Page22(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;

            if (!CreateAndFillHeaderPage(pdf, CategoryType.Suspension))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.SuspensionPhoto)!, report, 18, 12);
        }

        /// <summary>
        /// SuspensionPhoto indexes 6 to 17. Page20 already drew 0 to 5.
        /// </summary>
        private async Task Page21(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;

            if (!CreateAndFillHeaderPage(pdf, CategoryType.Suspension))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.SuspensionPhoto)!, report, 6, 12);
        }

        /// <summary>
        /// The second call starts at the y returned by the first, so the first 6 SuspensionPhoto
        /// images follow directly below SilentRearPhoto.
        /// </summary>
        private async Task Page20(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;

            if (!CreateAndFillHeaderPage(pdf, CategoryType.Suspension))
                return;

           yStart= await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.SilentRearPhoto)!, report);
           yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.SuspensionPhoto)!, report, 0, 6);
        }

        private async Task Page19(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;

            if (!CreateAndFillHeaderPage(pdf, CategoryType.Suspension))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoDamper)!, report);
            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoSilentFrontArm)!, report);
        }

        /// <summary>
        /// All DiskBrake photos on one Suspension page. DrawImages opens extra pages if they
        /// overflow.
        /// </summary>
        private async Task Page18(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;

            if (!CreateAndFillHeaderPage(pdf, CategoryType.Suspension))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoDiskBrake)!, report);
        }

        /// <summary>
        /// Limitations screenshots fill the left column and Deposit screenshots the right, both at
        /// y 22. The other History fields are then listed from y 230. Fields already shown on
        /// Page15 to Page17 are excluded from that list.
        /// </summary>
        private async Task Page17(IPdf pdf, ReportModel report)
        {
            double yStart = 22;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.History))
                return;

            await DrawScreenshots(pdf, yStart, report.GetFieldModel(FieldId.LimitationsPhoto), report, 0, report.GetFieldModel(FieldId.Limitations));
            await DrawScreenshots(pdf, yStart, report.GetFieldModel(FieldId.DepositPhoto), report, 1, report.GetFieldModel(FieldId.Deposit)); 

            yStart = 230;
            var fields = report.GetFieldsByCategoryOrdered(CategoryType.History);
            foreach (var field in fields)
            {
                if (field.FieldId is FieldId.HasDtpGibdd or FieldId.HasDtpGibddPhoto
                    or FieldId.Wanted or FieldId.WantedPhoto
                    or FieldId.Limitations or FieldId.LimitationsPhoto
                    or FieldId.Deposit or FieldId.DepositPhoto
                    or FieldId.RegistrationHistoryPhoto)
                    continue;
                DrawStringField(pdf, 15, yStart, 100, field, Font12);
                yStart += 6;
            }
        }

        /// <summary>
        /// Road-accident screenshots on the left and wanted-list screenshots on the right, each
        /// titled with the matching text field.
        /// </summary>
        private async Task Page16(IPdf pdf, ReportModel report)
        {
            double yStart = 22;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.History))
                return;

            await DrawScreenshots(pdf, yStart, report.GetFieldModel(FieldId.HasDtpGibddPhoto), report, 0, report.GetFieldModel(FieldId.HasDtpGibdd));
            await DrawScreenshots(pdf, yStart, report.GetFieldModel(FieldId.WantedPhoto), report, 1, report.GetFieldModel(FieldId.Wanted)); 
        }

        /// <summary>
        /// Registration history screenshots only. Without positionStart, they take both columns in
        /// turn.
        /// </summary>
        private async Task Page15(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.History))
                return;

            await DrawScreenshots(pdf, yStart, report.GetFieldModel(FieldId.RegistrationHistoryPhoto), report); 
        }

        /// <summary>
        /// Adds two CompDiag pages. The first holds photos 0 to 8. The second holds the rest, then
        /// the other CompDiag fields as label and value lines, then the comment box.
        /// </summary>
        private async Task Page14(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if(!CreateAndFillHeaderPage(pdf, CategoryType.CompDiag))
                return;

            // The first page takes photos 0 to 8. The second page resumes at index 9.
            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.CompDiagPhoto), report, 0, 9);

            yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.CompDiag))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.CompDiagPhoto), report, 9);
            var fields = report.GetFieldsByCategoryOrdered(CategoryType.CompDiag);

            foreach (var field in fields)
            {
                if (field.FieldId == FieldId.CompDiagComment || field.FieldId == FieldId.CompDiagPhoto)
                    continue; // Это фото, не печатаем
                DrawStringField(pdf, 15, yStart, 75, field, Font12);
                yStart += 6;
            }
            var comment = report.GetFieldModel(FieldId.CompDiagComment);
            DrawComment(pdf, comment!, yStart, 60);
        }

        /// <summary>
        /// Last Saloon page. PhotoSalonOther indexes 33 to 41 continue from Page13, followed by the
        /// remaining Saloon fields and the salon comment.
        /// </summary>
        private async Task Page13_1(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Saloon))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoSalonOther), report, 33, 9); 

            var fields = report.GetFieldsByCategoryOrdered(CategoryType.Saloon);
            foreach (var field in fields)
            {
                if (field.FieldId == FieldId.SalonComment ||
                    field.FieldId == FieldId.PhotoSalonOther ||
                    field.FieldId == FieldId.DevicePanelPhoto)
                {    
                    continue; // Это фото, не печатаем
                }
                DrawStringField(pdf, StartX, yStart, 75, field, Font12);
                yStart += 6;
            }

            var comment = report.GetFieldModel(FieldId.SalonComment);
            DrawComment(pdf, comment, yStart, 40);
        }
        /// <summary>
        /// PhotoSalonOther indexes 21 to 32.
        /// </summary>
        private async Task Page13(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if(!CreateAndFillHeaderPage(pdf, CategoryType.Saloon))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoSalonOther), report, 21, 12);
        }

        /// <summary>
        /// PhotoSalonOther indexes 9 to 20, following the 0 to 8 drawn on Page11.
        /// </summary>
        private async Task Page12(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Saloon)) 
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoSalonOther), report, 9, 12);
        }

        /// <summary>
        /// Device-panel photos, then the first 9 PhotoSalonOther images starting below them.
        /// </summary>
        private async Task Page11(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Saloon))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.DevicePanelPhoto), report);
            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoSalonOther), report, 0, 9);
        }

        /// <summary>
        /// Hood bolt photos with trunk bolt photos below them on one Underhood page.
        /// </summary>
        private async Task Page10_1(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Underhood))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.HoodBoltPhoto), report);
            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.TrunkBoltPhoto), report);
        }
        /// <summary>
        /// Underhood photos 12 to 14, then the other Underhood fields with values at x 85, then a
        /// comment box 60 high.
        /// </summary>
        private async Task Page10(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Underhood))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoUnderhood), report, 12, 3);

            var fields = report.GetFieldsByCategoryOrdered(CategoryType.Underhood);
            foreach (var field in fields)
            {
                if (field.FieldId is FieldId.UnderhoodComment or FieldId.PhotoUnderhood)
                    continue; // Это фото, не печатаем
                DrawStringField(pdf, StartX, yStart, 85, field, Font12);
                yStart += 6;
            }
            var comment = report.GetFieldModel(FieldId.UnderhoodComment);
            DrawComment(pdf, comment, yStart, 60);
        }

        /// <summary>
        /// Underhood photos 0 to 11. Page10 continues from index 12.
        /// </summary>
        private async Task Page9(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Underhood))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoUnderhood), report, 0, 12);
        }

        /// <summary>
        /// Criminal fields are listed first. All Criminal photos follow, since count is
        /// int.MaxValue, and the comment is drawn after them.
        /// </summary>
        private async Task Page8(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Criminal))
                return;

            var fields = report.GetFieldsByCategoryOrdered(CategoryType.Criminal);
            foreach (var field in fields)
            {
                if(field.FieldId == FieldId.CriminalComment || field.FieldId == FieldId.CriminalPhoto)
                    continue;
                DrawStringField(pdf, StartX, yStart, 80, field, Font12);
                yStart += 6;
            }

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.CriminalPhoto), report, 0, int.MaxValue);
            DrawComment(pdf, report.GetFieldModel(FieldId.CriminalComment), yStart, 30);
        }


        /// <summary>
        /// All headlight photos on their own Inspection page. The headlight defect table follows on
        /// Page7_1.
        /// </summary>
        private async Task Page7(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;
            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.InspectionOptikaPhoto), report);
        }

        /// <summary>
        /// The rotated-header defect table updates yStart by ref, so the comment box starts 10
        /// units below the table.
        /// </summary>
        private void Page7_1(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;

            DrawOptikaDefectTable(pdf, report, report.GetFieldModel(FieldId.OptikaDefects), ref yStart);
            DrawComment(pdf, report.GetFieldModel(FieldId.InspectionOptikaComment), yStart, 35);
        }

        /// <summary>
        /// Window photos followed by a 23-high comment box at the returned y.
        /// </summary>
        private async Task Page6(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if (!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoInspectionWindows), report);
            DrawComment(pdf, report.GetFieldModel(FieldId.CommentInspectionWindows), yStart, 23);
        }

        /// <summary>
        /// PhotoThickness indexes 12 to 23, continuing Page4.
        /// </summary>
        private async Task Page5(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if(!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;

            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoThickness), report,12, 12);
        }

        /// <summary>
        /// PhotoThickness indexes 0 to 11.
        /// </summary>
        private async Task Page4(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if(!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;
            
            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoThickness), report, 0, 12);
        }

        /// <summary>
        /// Photos of all body elements, with no window, so every photo is drawn.
        /// </summary>
        private async Task Page2(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if(!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;
            
            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoAllElements), report);
        }

        /// <summary>
        /// Wheel disk photos with their comment below them.
        /// </summary>
        private async Task Page2_1(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if(!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;
            
            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.DisksPhoto), report);
            DrawComment(pdf, report.GetFieldModel(FieldId.DisksPhotoComment), yStart, 43);
        }
            

        /// <summary>
        /// Body thickness line at y 22, then the body defect table starting at 29, then the comment
        /// below the table at the y returned through ref.
        /// </summary>
        private void Page3(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            if(!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;
            
            DrawStringField(pdf, StartX, yStart, 70, report.GetFieldModel(FieldId.BodyThickness), Font12);
            yStart += 7;
            DrawDefectTable(pdf, report, report.GetFieldModel(FieldId.BodyDefects), ref yStart);
            DrawComment(pdf, report.GetFieldModel(FieldId.CommentAllElements), yStart, 43);
        }


        /// <summary>
        /// First page of defect photos, indexes 0 to 11. The whole page is left out when the field
        /// is missing or holds no photos.
        /// </summary>
        private async Task Page3_1(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            var field = report.GetFieldModel(FieldId.DefectsPhoto);
            if(field is null)
                return;
            if(!field.GetFromJson().Any())
                return;
            if(!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;
            
            yStart = await DrawImages(yStart, pdf, field, report, 0, 12);
        }

        /// <summary>
        /// Second page of defect photos, indexes 12 to 23. It is created only with at least 13
        /// photos, so Skip(12) leaves at least one.
        /// </summary>
        private async Task Page3_2(IPdf pdf, ReportModel report)
        {
            var yStart = 22.0;
            var field = report.GetFieldModel(FieldId.DefectsPhoto);
            if (field is null)
                return;
            if (field is not null && field.GetFromJson().Count() < 13)
                return;

            if(!CreateAndFillHeaderPage(pdf, CategoryType.Inspection))
                return;
            
            yStart = await DrawImages(yStart, pdf, field, report, 12, 12);
        }
        
        /// <summary>
        /// Title page. It draws the service line, the inspection date and city, the expert block
        /// with logo and company at the top right, the car title, the main car photo, the Common
        /// fields in a right-hand column, the comment, and a row of further photos.
        /// </summary>
        private async Task CreateFirstPage(IPdf pdf, ReportModel report, string expertName)
        {
            pdf.AddEmptyPage();

            pdf.DrawString(Font11B, StartX, 10, "Сервис по подбору автомобилей и выездной диагностике.");
            pdf.DrawString(Font11, StartX, 5 * 3, $"Осмотр произведен {report.CreatedDateTime:d} {report[FieldId.City]}");
            pdf.DrawString(Font, 170, 10, "ЭКСПЕРТ:");
            
            pdf.DrawString(Font, 179, 40, expertName, true);

            pdf.DrawString(Font14B, StartX, 45, $"{report[FieldId.Brand]} {report[FieldId.Model]}, {report[FieldId.Year]}");

            //ExpertLogoPhoto - ЛОГОТИП
            var logo = report.Fields.First(z => z.FieldId == FieldId.ExpertLogoPhoto)
                .GetFromJson()
                .Select(z => Path.Combine(PathHelper.GetReportPhotosFolder(report.UniqueId), $"{FieldId.ExpertLogoPhoto}/", z))
                .FirstOrDefault();
            pdf.DrawImage(logo!, 165, 11, 27, report.UniqueId);

            pdf.DrawString(Font, 179, 45, report[FieldId.ExpertCompany], true);

            //PhotoCommon - Фото ТС
            var photoPath = report.Fields.First(z => z.FieldId == FieldId.PhotoCommon)
                .GetFromJson()
                .Select(z => Path.Combine(PathHelper.GetReportPhotosFolder(report.UniqueId), $"{FieldId.PhotoCommon}/", z))
                .FirstOrDefault();
            if (string.IsNullOrEmpty(photoPath) && IsAllFields)
                photoPath = PhotoExample;
            if (!string.IsNullOrEmpty(photoPath))
                pdf.DrawImage(photoPath, StartX, 50, 80, report.UniqueId );

            // The field column starts at y 54 beside the main photo, with labels at x 100 and
            // values at x 140.
            double yStart = 5 * 10 + 4;
            var fields = report.GetFieldsByCategoryOrdered(CategoryType.Common);
            foreach (var field in fields)
            {
                if(field.FieldId == FieldId.CommonComment || field.FieldId == FieldId.PhotoCommon)
                    continue;
                DrawStringField(pdf, 100, yStart, 140, field, Font12);
                yStart += 6;
            }

            DrawComment(pdf, report.Fields.First(z => z.FieldId == FieldId.CommonComment), 145, 40);

            yStart = 200;
            // start 1 skips the photo already drawn large above, and count 3 fills exactly one row
            // at y 200.
            yStart = await DrawImages(yStart, pdf, report.GetFieldModel(FieldId.PhotoCommon)!, report, 1, 3);
        }
    }
}
