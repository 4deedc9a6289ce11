using Unity.Netcode;

namespace Entities.Temporals
{
    /// <summary>
    /// Network value of an entity's health; the server keeps it equal to CurrentStats["hp"] (health) or
    /// BaseStats["hp"] (maxHealth).
    /// </summary>
    public class Health : NetworkVariable<float>
    {
    }
}
