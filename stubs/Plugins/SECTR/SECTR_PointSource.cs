// Stand-in for SECTR Audio: SECTR_PointSource, a kind of SECTR_AudioSource (named by type only in src/).
public class SECTR_PointSource : SECTR_AudioSource
{
}
