/*
 * Manager for Stock records, adding nothing to GuidObjDataMgr.
 */
using LitJson;

namespace PokeMon
{
    public class RoleStockMgr : GuidObjDataMgr<Stock>
    {
    }
}
