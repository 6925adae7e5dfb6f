using UnityEngine;
using Xunit;

public class MapTests
{
}
