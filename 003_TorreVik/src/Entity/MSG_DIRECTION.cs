/*
 * Defines message direction values: toward the server (0) or toward the client (1).
 */
namespace TorreVik.Entity
{
    public enum MSG_DIRECTION
    {
        TO_SERVER = 0,
        TO_CLIENT
    };

}
