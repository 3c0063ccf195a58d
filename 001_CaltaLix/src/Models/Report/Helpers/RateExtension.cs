/*
 * Turns a report's field values into a rating out of 5. Each failed check and each counted body
 * defect subtracts a penalty from 5, and the result is rounded to two decimals. A missing year or
 * mileage, or fewer than five defect names, returns a message instead.
 */
using CaltaLix.Data.Lang;
using Newtonsoft.Json;
using CaltaLix.Data.Defects;
using CaltaLix.Models.Field;
namespace CaltaLix.Models.Report.Helpers
{
    public static class RateExtension
    {
        public static string CalculateRating(this ReportModel report)
        {
            if (!double.TryParse(report[FieldId.Year], out var year)) return "Не указан год";
            if (!double.TryParse(report[FieldId.Mileage], out var mileage)) return "Не указан пробег";
            var диапазон = DateTime.Today.Year - year;

			var defects = JsonConvert.DeserializeObject<List<Defect>>(report[FieldId.BodyDefects] ?? "") ?? [];
            var defectsNames = JsonConvert.DeserializeObject<List<string>>(report[FieldId.BodyDefectsRu] ?? "");
			// Indexes 0 to 4 of defectsNames are read below, so a list with fewer than five names
			// stops here.
			if (defectsNames == null || defectsNames.Count < 5) return "defects";

			// Each counter counts the defects that have at least one selected value whose name
			// matches, ignoring case. кр accepts either name 3 or name 4.
			var пкрцол = defects.Count(z => z.Values.Any(x => x.Selected && x.Name.Equals(defectsNames[0], StringComparison.OrdinalIgnoreCase)));
			var пц = defects.Count(z => z.Values.Any(x => x.Selected && x.Name.Equals(defectsNames[2], StringComparison.OrdinalIgnoreCase)));
			var д = defects.Count(z => z.Values.Any(x => x.Selected && x.Name.Equals(defectsNames[1], StringComparison.OrdinalIgnoreCase)));
			var кр = defects.Count(z => z.Values.Any(x => x.Selected &&
			    (x.Name.Equals(defectsNames[3], StringComparison.OrdinalIgnoreCase) || x.Name.Equals(defectsNames[4], StringComparison.OrdinalIgnoreCase))));

			// Expected mileage is 20000 per year of age. A 5-year-old car with 120000 has a ratio
			// of 1.2 and gets the 0.2 penalty.
			var probeg = диапазон * 20000;
			double баллыОсновные =
				(report[FieldId.Pts] == Names.PtsNamesRu[0] || report[FieldId.Pts] == Names.PtsNamesRu[1] ? 0 : 0.2) +
				(report[FieldId.HistoryTo] == "1" ? 0 : 0.2) +
				(mileage / probeg <= 1 ? 0 : 0.2) +
				(report[FieldId.MileageFail] == "1" ? 0 : 0.5) +
				(report[FieldId.HasUrFace] == "1" ? 0 : 0.2) +
                (report[FieldId.HasDtpGibdd] == "1" ? 0 : 0.2) +
				(report[FieldId.RepairCalc] == "1" ? 0 : 0.2) +
				(пкрцол * 0.1) +
				(пц * 0.1) +
				(д * 0.2) +
				(кр * 0.1) +
				(report[FieldId.WorkingEngine] == "2" ? 0.5 : 0) +
				(report[FieldId.WorkingTransmission] == "2" ? 0.5 : 0) +
				(report[FieldId.RepairPrice] == "2" ? 0.5 : 0);
			return Math.Round(5 - баллыОсновные, 2) + "/5";
		}
	}
}
