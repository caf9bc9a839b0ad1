using System.Data;

namespace SharedStructures.API.Translate
{
    /// <summary>
    /// Translates the texts of a data set in place; the caller of the material library supplies it.
    /// </summary>
    public interface IDefaultTranslator
    {
        void TranslateDataSet(ref DataSet ds);
    }
}
