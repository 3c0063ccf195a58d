// Example of the library's PDF calls: a report and a sale contract for a report built here,
// drawn through the server stand-in's IPdf. Usage: PdfExample [output folder]
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using CaltaLix.Pdf.DkpSaver;
using CaltaLix.Pdf.PdfSaver;
using PdfSharp.Drawing;
using Server;

var output = Directory.CreateDirectory(args.Length > 0 ? args[0] : "pdf-example").FullName;
var data = new ServerData(Path.Combine(output, "data"));

var report = new ReportModel(true, 1);
report[FieldId.City] = "Казань";
report[FieldId.Vin] = "XTA21099012345678";
report[FieldId.Brand] = "Lada";
report[FieldId.Model] = "Vesta";
report[FieldId.Year] = "2015";
report[FieldId.Mileage] = "85000";

var saver = new PdfReportSaver();
var pdfReport = await saver.CreateReport(report, new ServerPdf(data), "Иван Петров");
await File.WriteAllBytesAsync(Path.Combine(output, "report.pdf"), pdfReport!.ToArray());

// The contract is drawn over a template; here a blank one-page document.
var pdf = new ServerPdf(data);
var template = Path.Combine(output, "dkp-template.pdf");
using (var document = new PdfSharp.Pdf.PdfDocument())
{
    document.AddPage();
    document.Save(template);
}
using var dkp = new DkpSaver().CreateDkp(template, report, pdf);
await File.WriteAllBytesAsync(Path.Combine(output, "dkp.pdf"), dkp.ToArray());
Console.WriteLine($"Written: {Path.Combine(output, "report.pdf")}, {Path.Combine(output, "dkp.pdf")}");
