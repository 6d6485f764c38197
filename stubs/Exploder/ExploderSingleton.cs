// Stand-in for Exploder (Exploder.Utils): exploding an object hides it; the fragments only draw.
using UnityEngine;

namespace Exploder.Utils
{
    public class ExploderSingleton
    {
        public static readonly ExploderSingleton Instance = new ExploderSingleton();

        public void ExplodeObject(GameObject obj)
        {
            obj.SetActive(false);
        }
    }
}
