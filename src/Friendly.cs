using UnityEngine;

/// <summary>
/// Base of the friendly unit kinds: their chase states on Unit's numbers and relocation around the target.
/// </summary>
public class Friendly : Unit {

    /// <summary>
    /// Probes each distance in turn, and within it each angle, turned from the target's bearing to
    /// this unit; the first point the unit can stop at wins.
    /// </summary>
    protected bool TryRelocateAroundTarget(ITargetable target, float[] distances, int[] angles, out Vector3 pos) {
        int bearing = MyUtils.GetAngleFromVector(GetPosition() - target.GetPosition()) - 90;
        return TryRelocateAroundPosition(target.GetPosition(), distances, System.Array.ConvertAll(angles, angle => angle + bearing), out pos, false);
    }

    /// <summary>
    /// The kinds' state names, on the numbers Unit's own code sets: 4 chase, 5 relocate, 6 attack in progress.
    /// </summary>
    protected new class BaseState : Unit.BaseState {
        public const int AttackPursue = Chasing;
        public const int PauseMomentum = RelocatingAroundTarget;
        public const int CancelAttack = Unit.BaseState.Attacking;
    }

}
