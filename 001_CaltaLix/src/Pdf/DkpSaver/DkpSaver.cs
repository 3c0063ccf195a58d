/*
 * Copies a PDF template to a uniquely named file, opens it through IPdf, draws report fields at
 * fixed coordinates and saves the result into a new memory stream. The copy is deleted in the
 * finally block, even when filling or saving throws.
 */
using CaltaLix.Models.Field;
using CaltaLix.Models.Report;
using System;
using System.IO;
using System.Text.Json;

namespace CaltaLix.Pdf.DkpSaver
{
    public class DkpSaver : IPdfDkpSaver
    {
        public string ErrorMessage { get; }


        public MemoryStream CreateDkp(string templatePath, ReportModel report, IPdf pdf)
        {
            // here we create a copy of temp  pdf that we will modify 
            string folder = templatePath.Substring(0, templatePath.LastIndexOf("\\temp\\") + 1);
            // The folder ends at the backslash before \temp\, so C:\app\temp\t.pdf gives
            // C:\app\<guid>; with no \temp\ segment the index is -1 and the name is relative.
            string copyPath = folder + Guid.NewGuid().ToString();
            File.Copy(templatePath, copyPath);

            try
            {
                pdf.OpenDocument(copyPath);

                FillData(report, pdf);

                // write result pdf to memory stream
                MemoryStream ms = new MemoryStream();
                pdf.Save(ms);

                return ms;
            }
            finally
            {
                // delete copy file
                File.Delete(copyPath);
            }
        }

        private void FillData(ReportModel report, IPdf pdf)
        {
            double y = 162.5;
            // NextLine returns 170 on its first call and adds 7.5 each time, so Year lands on the
            // eighth row at 222.5.
            double NextLine()
            {
                y += 7.5;
                return y;
            }

            //// PAGE 0
            pdf.DrawString(PdfBase.Font11, 25, 27, report[FieldId.City], false, 0);
            pdf.DrawString(PdfBase.Font11, 85, NextLine(), report[FieldId.Brand] + " " + report[FieldId.Mileage], false, 0);

            // Empty strings still advance y, which keeps later fields on their rows.
            pdf.DrawString(PdfBase.Font11, 85, NextLine(), "", false, 0);
            pdf.DrawString(PdfBase.Font11, 85, NextLine(), report[FieldId.Vin], false, 0);
            pdf.DrawString(PdfBase.Font11, 85, NextLine(), "", false, 0);
            pdf.DrawString(PdfBase.Font11, 85, NextLine(), "", false, 0);
            pdf.DrawString(PdfBase.Font11, 85, NextLine(), "", false, 0);
            pdf.DrawString(PdfBase.Font11, 85, NextLine(), "", false, 0);


            pdf.DrawString(PdfBase.Font11, 85, NextLine(), report[FieldId.Year], false, 0);
        }
    }
}
