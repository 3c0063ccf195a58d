/*
 * Holds one report field's value and raises ValueChanged on every assignment, even when the value
 * is unchanged. Extension methods use the FieldId to decide whether the field is shown and which
 * hint text goes with it.
 */
using CaltaLix.Interfaces;

namespace CaltaLix.Models.Field
{
    public class FieldModel: IField
	{
        private string _value = "";
        /// <summary>
        /// Starts with an empty handler, so the event has at least one subscriber from construction
        /// on.
        /// </summary>
        public event EventHandler<string> ValueChanged = new((x, y) => { });

        public int Id { get; set; }
        
        public string? Value
        {
            get => _value;
            set
            {
				_value = value;
				ValueChanged?.Invoke(this, value);
			}
        }

        public FieldId FieldId { get; set; }
    }

    public static class FieldModelExcluded
    {
        public static bool IsFieldEnabled(this FieldModel field) => !DisabledFieldIds.Contains(field.FieldId);

        /// <summary>
        /// IsFieldEnabled returns false for any field whose FieldId is in this set.
        /// GetFieldsByCategoryOrdered relies on that to leave these fields out.
        /// </summary>
        private static readonly HashSet<FieldId> DisabledFieldIds = new()
        {
            FieldId.HavePts, FieldId.Epts, FieldId.PoliceShield, FieldId.TransmittionOil, FieldId.Gur,
            FieldId.Gases, FieldId.City, FieldId.Price, FieldId.Pts, FieldId.OwnersCount, FieldId.Law, FieldId.VinEqual,
            FieldId.RepairPrice, FieldId.AveragePrice, FieldId.Verdict, FieldId.FinishPhoto
        };
    }

    public static class FieldAdditionalComment
    {
        public static string GetAdditionalComment(this FieldModel fieldModel)
        {
            return fieldModel.FieldId switch
            {
                FieldId.PhotoCommon => "Фото с 4 углов автомобиля",
                FieldId.PhotoThickness => "Замер производится минимум по 9 точек, фото - максимального значения",
                _ => string.Empty
            };
        }
    }
}
