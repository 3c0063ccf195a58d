namespace CaltaLix.Models.Report;
/// <summary>
/// MustBeGenerate is 0 and is the default state.
/// </summary>
public enum PdfState
{
    MustBeGenerate,
    Actual,
    Processing,
    /// <summary>
    /// Нужно сгенерить сейчас. Пол окна ожидания, дальше закачку заранее сгенерированного пдф, если не докачалось, то стандартный генератор
    /// </summary>
    MustBeGenerateImmediately
}
