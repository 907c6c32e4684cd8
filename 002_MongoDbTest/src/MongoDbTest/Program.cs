/*
 * Connects to a MongoDB server on localhost, inserts one hard-coded post document into the "post"
 * collection of "mydb", then finds the posts whose author field equals that same value and prints
 * each one as text. Main runs this once, then waits for a line of input before exiting.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;

namespace MongoDbTest
{
    class Program
    {
        private static void test_post()
        {
            var client = new MongoClient("mongodb://localhost:27017");
            var database = client.GetDatabase("mydb");

            var collection = database.GetCollection<BsonDocument>("post");

            // The insert runs before the query, so the find includes this post; because no _id is
            // set, each run stores another copy and prints one more document.
            insertPost(collection);


            // find all the posts by the author
            FilterDefinitionBuilder<BsonDocument> builder = Builders<BsonDocument>.Filter;
            var filter = builder.Eq("author", "Perić");

            var docs = collection.Find(filter).ToList();
            foreach (var document in docs)
            {
                Console.WriteLine("{0}", document.ToString());
            }
        }


        //add a post, insert parameters are hardcoded
        private static void insertPost(IMongoCollection<BsonDocument> collection)
        {
            BsonDocument document;

            document = new BsonDocument
            {
                { "title", "Spajanje iz c# na MongoDb" },
                { "descr", "Testni program pokazuje kako se iz c# spojiti na MongoDb" },
                { "author", "Perić" },
                {
                    "tags", new BsonArray { "MongoDb", "C#" }
                }
            };

            collection.InsertOne(document);
        }

        static void Main(string[] args)
        {
            test_post();
            // Waits for Enter so the printed documents stay visible.
            Console.ReadLine();
        }
    }
}
