/// <summary>
/// Exposes a read-only float CurHp and takes a ulong amount through Damage.
/// </summary>
public interface IFuncHP
{
    float CurHp { get; }

    void Damage(ulong v);
}
