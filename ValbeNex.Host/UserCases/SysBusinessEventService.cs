namespace ValbeNex.UserCases
{
    using Entities.DBModel;
    using Interfaces;
    public partial class SysBusinessEventService : ISysBusinessEventInterface
    {
    }
}
