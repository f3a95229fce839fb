using RabbitMQ.Client;
using RabbitMQ.Client.MessagePatterns;
using System.Text;

namespace IxroVio.Connection
{
    public class Rabbit
    {

        public string exchangeName = "hello";
        public string queueName = "hello";
        public string routingKey = "hello";

        IConnection GetRabbitConnection( )
        {
            string username = "consumer";
            string passwd = @"<RABBITMQ_PASSWORD>";
            string vhost = "/";
            string uri = "service.example";

            ConnectionFactory connectionFactory = new ConnectionFactory(); 
            connectionFactory.UserName = username;
            connectionFactory.Password = passwd;
            connectionFactory.VirtualHost = vhost;
            connectionFactory.HostName = uri;

            IConnection connection = connectionFactory.CreateConnection(); 
            

            return connection;
        }

        IModel GetRabbitChannel(string exchangeName,string queueName,string routingKey)
        {

            IConnection connection = GetRabbitConnection();
            IModel channel = connection.CreateModel();

            RabbitMQ.Client.IModelExensions.ExchangeDeclare(
                model: channel,
                exchange: exchangeName,
                type: "direct",
                durable: false, 
                autoDelete: false,
                arguments: null); //exchange name here

            channel.QueueDeclare(queueName, false, false, false, arguments: null); //queue here

            channel.QueueBind(queueName, exchangeName, routingKey, arguments: null);

            return channel;
        }
        public void RabbitListener()
        {
            var subscription = new Subscription(
                GetRabbitChannel(exchangeName,queueName,routingKey),
                queueName, false);

            while (true)
            {
                var deliveryArguments = subscription.Next();
                string ms = Encoding.UTF8.GetString(deliveryArguments.Body);

                subscription.Ack(deliveryArguments);
            }
        }
    }
}
