using UnityEngine;
using Xunit;

public class MindSpaceTests
{
}
