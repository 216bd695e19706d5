/*
 * Formats a badness score and its margin as text, wrapping positive scores in RTF highlight
 * control words to mark them.
 */
namespace SpinStats
{
           public class BadnessStat
           {
                      /// <summary>
                      /// Badness 1.234 with margin 0.56 gives " \highlight1 b=1.23 +-0.6
                      /// &lt;--\highlight0"; zero or negative badness gives the plain " b=… +-…".
                      /// </summary>
                      public static string PrintBadness(double badness, double marginOfError)
                      {
                                 string rt = string.Format(" {2}b={0:N2} +-{1:N1}{3}",
                                                                     badness, marginOfError,
                                                                     badness > 0 ? "\\highlight1 " : string.Empty,
                                                                     badness > 0 ? " <--\\highlight0" : string.Empty
                                                                     );
                                 return rt;
                      }
           }
}
