// Stand-in for SECTR Audio: SECTR_SplineSource, a kind of SECTR_AudioSource (named by type only in src/).
public class SECTR_SplineSource : SECTR_AudioSource
{
}
