// Stand-in for the Google2u sheet importer's runtime interfaces, which the generated
// Localisation table implements.
namespace Google2u
{
    public interface IGoogle2uRow
    {
        string GetStringData(string colID);

        string GetStringDataByIndex(int index);
    }

    public interface IGoogle2uDB
    {
        IGoogle2uRow GetGenRow(string in_RowString);
    }
}
