/*
 * An entity manager of KoPool objects keyed by string. It declares no members of its own.
 */
using PrideLin;

namespace EndlessEngine
{
    public class EsPoolManager : KoEntityManager<EsPoolManager, string, KoPool>
    {
    }
}
