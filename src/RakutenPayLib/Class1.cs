/*
 * Declares an empty public class with no fields, methods or constructors.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace RakutenPayLib
{
    public class Class1
    {
         

         
    }
}
