/// <summary>
/// A bolt: flies at the target and deals its damage on arrival.
/// </summary>
public class Object_Bolt : Object_Projectile<Object_Bolt> {
}
