/*
 * Declares a PackHeader subclass that adds no fields of its own.
 */
namespace MISAREN.DCOM.Entity.WanM
{
    public class PktQueryBrokerNo : PackHeader
    {
    }
}
