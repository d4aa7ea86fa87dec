/*
 * Park box snapshot: every server snapshot field plus status and flash integers.
 */
namespace ValbeNex.Entities.Model
{
    public class ParkBoxSnapshot: ProjectServerSnapshot
    {
        public int status { get; set; }
        public int flash { get; set; }
    }
}
