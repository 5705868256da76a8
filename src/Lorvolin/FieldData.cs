/*
 * Wraps one field master row, fetched by id from MasterDataManager when the object is built.
 */
using Lorvolin.Master;

namespace Lorvolin
{
    public class FieldData
    {
        FieldMaster.Param master;
        public FieldData(int id)
        {
            master = MasterDataManager.Instance.GetFieldMasterById(id);
        }

        public FieldMaster.Param Master { get { return master; } }
        /// <summary>
        /// Reads the id from the fetched row rather than from the constructor argument.
        /// </summary>
        public int Id { get { return master.Id; } }
    }
}
