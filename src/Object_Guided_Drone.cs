/// <summary>
/// A guided drone: homes in on the target and deals its damage on arrival.
/// </summary>
public class Object_Guided_Drone : Object_Projectile<Object_Guided_Drone> {
}
