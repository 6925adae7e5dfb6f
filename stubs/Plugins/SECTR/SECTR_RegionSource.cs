// Stand-in for SECTR Audio: SECTR_RegionSource, a kind of SECTR_AudioSource (named by type only in src/).
public class SECTR_RegionSource : SECTR_AudioSource
{
}
