using UnityEngine;
using Xunit;

public class LifePoolTests
{
}
