/*
 * Checks how JsonFx maps a Commodity to and from JSON in four ways: decoding a literal, encoding
 * to an exact string, a full round trip, and decoding to a plain dictionary that is then
 * re-encoded and read as a Commodity. Only the dictionary path shows which CLR types the reader
 * picks for numbers when it has no target type.
 */
using System;
using UnityEngine;
using NUnit.Framework;
using Cymetec.GDK;
using System.Collections.Generic;
using JsonFx.Json;


namespace Cymetec.Tests
{
    [TestFixture]
    public class CommodityTest
    {
        public CommodityTest ()
        {
        }
        
        /// <summary>
        /// Decodes straight into a Commodity. Price is compared with a decimal built from 1.99, so
        /// the reader must turn the JSON number into the decimal Price field.
        /// </summary>
        public void TestDecode ()
        { 
            String json = "{ \"Quantity\":7, \"Sku\":\"iosfreeminigolftestcourse1\", \"CommodityKey\":\"195\","+
            "\"Price\":1.99,\"Name\":\"TestCourse1\"}"; // Test decoding
            
            Commodity CommodityDecoded = (Commodity)JsonReader.Deserialize (json, typeof(Commodity));
            Assert.AreEqual (CommodityDecoded.Quantity, 7);
            Assert.AreEqual (CommodityDecoded.Sku, "iosfreeminigolftestcourse1");
            Assert.AreEqual (CommodityDecoded.CommodityKey, "195");
            Assert.AreEqual (CommodityDecoded.Price, Convert.ToDecimal (1.99));
            Assert.AreEqual (CommodityDecoded.Name, "TestCourse1");
            
        }

        /// <summary>
        /// The expected string fixes both member order and names. CommodityKey "1337" is expected
        /// to come out as the number MappedValue 1337, not as a CommodityKey string.
        /// </summary>
        public void TestEncode ()
        {
            Commodity c = new Commodity ();
            c.Quantity = 2;
            c.Sku = "stoflecopter";
            c.CommodityKey = "1337";
            c.Price = Convert.ToDecimal (2.66);
            c.Name = "bonus_troll";
            
            string commoditySimpleEncoding = JsonWriter.Serialize (c);
            Assert.AreEqual ("{\"Quantity\":2,\"Sku\":\"stoflecopter\",\"MappedValue\":1337,\"Price\":2.66,\"Name\":\"bonus_troll\"}", commoditySimpleEncoding);
        }

        /// <summary>
        /// Encodes and then decodes the same object, so a key the writer renames must be read back
        /// into CommodityKey for these equalities to hold.
        /// </summary>
        public void TestEncodeDecode ()
        {
            Commodity c = new Commodity ();
            c.Quantity = 2;
            c.Sku = "stoflecopter";
            c.CommodityKey = "1337";
            c.Price = Convert.ToDecimal (2.66);
            c.Name = "bonus_troll";
            
            string commoditySimpleEncoding = JsonWriter.Serialize (c);
            Commodity CommodityDecoded = (Commodity)JsonReader.Deserialize (commoditySimpleEncoding, typeof(Commodity));
            
            Assert.AreEqual (c.Quantity, CommodityDecoded.Quantity);
            Assert.AreEqual (c.Sku, CommodityDecoded.Sku);
            Assert.AreEqual (c.CommodityKey, CommodityDecoded.CommodityKey);
            Assert.AreEqual (c.Price, CommodityDecoded.Price);
            Assert.AreEqual (c.Name, CommodityDecoded.Name);
        }

        public void TestDecodeEncodeFromDictionary ()
        {
            /// concern is that this was changing to float
            String json = "{ \"Quantity\":7, \"Sku\":\"iosfreeminigolftestcourse1\", \"MappedValue\":195,"+
                "\"Price\":1.99,\"Name\":\"TestCourse1\"}"; // Test decoding
            
            // Without a target type the reader returns a dictionary of boxed values. The type-name
            // checks below record that 7 and 195 come back as Int32 and 1.99 as Double, not as a
            // float.
            Dictionary<string, object> r = (Dictionary<string, object>)JsonReader.Deserialize (json);

            // Check to see if what JsonReader decodes
            Assert.AreEqual ("System.Int32", r ["Quantity"].GetType ().ToString ()); //System.Int32
            Assert.AreEqual ("System.String", r ["Sku"].GetType ().ToString ()); //System.String
            Assert.AreEqual ("System.Int32", r ["MappedValue"].GetType ().ToString ()); //System.Int32
            Assert.AreEqual ("System.Double", r ["Price"].GetType ().ToString ()); //System.Double
            Assert.AreEqual ("System.String", r ["Name"].GetType ().ToString ()); //System.String
            Assert.AreEqual (7, r ["Quantity"]);
            Assert.AreEqual (r ["Sku"], "iosfreeminigolftestcourse1");
            Assert.AreEqual (r ["MappedValue"], 195);
            Assert.AreEqual (r ["Price"], 1.99);
            Assert.AreEqual (r ["Name"], "TestCourse1");
            
            // Encode and decode
            string JSONEncoding = JsonWriter.Serialize (r);
            // The dictionary is written back to JSON and read as a Commodity, so the Double 1.99
            // has to reach the decimal Price and MappedValue has to reach the key.
            Commodity CommodityDecoded = (Commodity)JsonReader.Deserialize (JSONEncoding, typeof(Commodity));
            
            // recoded values
            Assert.AreEqual (r ["Quantity"], CommodityDecoded.Quantity);
            Assert.AreEqual (r ["Sku"], CommodityDecoded.Sku);
            Assert.AreEqual (r ["CommodityKey"], CommodityDecoded.CommodityKey);
            Assert.AreEqual (r ["Price"], CommodityDecoded.Price);
            Assert.AreEqual (r ["Name"], CommodityDecoded.Name);
        }
    }

}
