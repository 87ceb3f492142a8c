using ServiceStack.OrmLite;
using Solrelio.Data.Services;

namespace QuataNor.Services
{
    /// <summary>
    /// The agent's database: the options (the stored refresh token, the last synchronization) and the records of
    /// the fonts it has installed (<see cref="InstalledFontRecord" />).
    /// </summary>
    public class AgentDataService : DataServiceBase
    {
        public AgentDataService(AgentServiceContext context) : base(context.DatabaseFilePath)
        {
        }

        protected override void CreateCollections()
        {
            base.CreateCollections();
            Connection.CreateTableIfNotExists<InstalledFontRecord>();
        }
    }
}
