/// <summary>
/// The sprite layers of a role on the map, back to front; the value indexes the role's part
/// renderers and their frame sheets (seven rows), and its order is the drawing order.
/// </summary>
public enum RolePart
{
    Ride = 0,
    Body = 1,
    Face = 2,
    Cloth = 3,
    Hair = 4,
    Hat = 5,
    RideFront = 6,
}
