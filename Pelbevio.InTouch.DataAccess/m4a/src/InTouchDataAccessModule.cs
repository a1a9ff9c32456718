/*
 * Registers the data access implementations with Autofac as single instances, so every consumer
 * shares one communication proxy, one driving state and one session context.
 */
using Autofac;
using Pelbevio.InTouch.Contracts.DataAccess;

namespace Pelbevio.InTouch.DataAccess
{
	public class InTouchDataAccessModule : Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			builder.RegisterType<InternetCommunicationDatabaseLoggerProxy>().As<IInternetCommunication>().SingleInstance();
			builder.RegisterType<DrivingStatus>().As<IDrivingStatus>().SingleInstance();
			builder.RegisterType<DataAccessContext>().As<IDataAccessContext>().SingleInstance();
		}
	}
}
