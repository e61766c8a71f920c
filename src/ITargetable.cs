using UnityEngine;

/// <summary>
/// Anything units, heroes and projectiles can pick as a target and hurt: units, heroes, players and buildings.
/// </summary>
public interface ITargetable {

    Vector3 GetPosition();
    Transform GetTransform();
    float GetSize();
    ushort GetUniqueId();
    bool IsEnemy();
    bool IsDead();
    bool CanBeTargeted();
    bool CanAddAttacker();
    void AddAttacker();
    void RemAttacker();
    void Damage(ITargetable attacker, Damage_Info damageInfo);
    void Damage(ITargetableObject attackerObject, Damage_Info damageInfo);
    bool Damage(Player.GamepadButton gamepadButton, ITargetable attacker);
    void DamagePlayerCombo(Player.Combo combo);
    void Knockback(Vector3 from, float distance);
    void GetStunned();
    void ShowHighlightHealthButtons();
    void HideHighlightHealthButtons();

}
