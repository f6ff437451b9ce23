/*
 * Four event kinds, numbered 0 to 3 in declaration order.
 */
namespace BPTestServer.Models {
    public enum EventType {
        CARCRASH,
        FALLINGPERSON,
        CONFETTICANNON,
        EXPLOSION
    }
}
