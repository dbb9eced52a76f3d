/*
 * Settings holder for one analog transform, implementing IDataTransform with no behaviour of its
 * own.
 */
using CyvaLix.DataTransform.Interfaces;



namespace CyvaLix.DataTransform.Class
{
    internal class AnalogDataTransform : IDataTransform
    {
        /// <summary>
        /// Defaults to no transform, zero coefficients and a Zero target, and a Zero target is
        /// never marked applied by CheckTransformListApplicable.
        /// </summary>
        public AnalogDataTransform()
        {
            transformType = DataTransformType._none;
            A = 0f;
            B = 0f;
            C = 0f;
            targetColumn = Database.Column.Zero;
        }

        public DataTransformType transformType { get; set; }
        public float A { get; set; }
        public float B { get; set; }
        public float C { get; set; }
        public Database.Column x { get; set; }
        public Database.Column y { get; set; }
        public Database.Column z { get; set; }
        public Database.Column targetColumn { get; set; }
        public bool applied { get; set; }

    }


}
