/*
 * Subclasses CollapseObject without adding or overriding anything, so it behaves exactly the same.
 */
using UnityEngine;

public class CollapseObjectSlave : CollapseObject {

}
