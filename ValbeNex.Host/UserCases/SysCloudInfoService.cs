/*
 * Returns the first SysCloudInfo row read through the repository injected at construction.
 */
using JalviTix.Entities.AdoProvide;
using ValbeNex.Entities.DBModel;
using ValbeNex.UserCases.Interfaces;
using System.Linq;

namespace ValbeNex.UserCases
{
    public class SysCloudInfoService : ISysCloudInfoInterface
    {
        private IBaseRepository baseRepository;
        public SysCloudInfoService(IBaseRepository _baseRepository) {
            baseRepository = _baseRepository;
        }
        public SysCloudInfo GetModel()
        {
            // ToList loads every row before First picks one; an empty table throws
            // InvalidOperationException.
            return baseRepository.db.Queryable<SysCloudInfo>().ToList().First();
        }
    }
}
