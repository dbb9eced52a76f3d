/*
 * Contract for evaluating a transform on plain values or on a column-aligned row, and for marking
 * which transforms in a list can run on given columns.
 */
namespace CyvaLix.DataTransform.Interfaces
{
    public interface IDataTransformService
    {
        double ApplyTransForm(IDataTransform dataTransform, double x, double y, double z);
        void CheckTransformListApplicable(IDataTransformList dataTransformList, Database.Column[] columnlist);
        double ApplyTransForm(IDataTransform dataTransform, double[] values, Database.Column[] columns);
    }
}
