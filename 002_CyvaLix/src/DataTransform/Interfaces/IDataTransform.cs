/*
 * Contracts for an analog transform's settings (formula kind, coefficients A to C, input columns,
 * target column and applied flag) and for an indexed list that creates them.
 */
namespace CyvaLix.DataTransform.Interfaces
{

    public interface IDataTransform
    {
        DataTransformType transformType { get; set; }
        float A { get; set; }
        float B { get; set; }
        float C { get; set; }

        Database.Column x { get; set; }
        Database.Column y { get; set; }
        Database.Column z { get; set; }
        Database.Column targetColumn { get; set; }
        bool applied { get; set; }
    }

    public interface IDataTransformList
    {
        IDataTransform Add();
        IDataTransform Item(int index);
        int Count();
    }

}
