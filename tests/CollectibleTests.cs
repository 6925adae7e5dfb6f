using UnityEngine;
using Xunit;

public class CollectibleTests
{
}
