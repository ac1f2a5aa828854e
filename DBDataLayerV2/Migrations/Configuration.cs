/*
 * Sets up Entity Framework code-first migrations for EvtaVanDBContextV2; the empty Seed adds no
 * data after updates.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace DBDataLayerV2.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<EvtaVanDBContextV2>
    {
        public Configuration()
        {
            // Model changes need an explicitly added migration before the database schema can
            // change.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(EvtaVanDBContextV2 context)
        {
        }
    }
    
}
