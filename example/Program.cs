using System;

namespace example
{
    // Does the vending host's part: one vend for each size in the arguments, and "soldout" asks for the sold-out count.
    class Program
    {
        static void Main(string[] args)
        {
            foreach (string strArg in args)
            {
                if (strArg == "soldout")
                {
                    Console.WriteLine("RequestSoldOut: " + selreBex.selreBex.RequestSoldOut());
                }
                else
                {
                    int intSize = Convert.ToInt32(strArg);
                    Console.WriteLine("check_SoldOut_Condition(" + intSize + "): " + selreBex.selreBex.check_SoldOut_Condition(1, 1, intSize));
                    Console.WriteLine("SunResult(" + intSize + "): " + selreBex.selreBex.SunResult(1, 1, intSize, new char[20]));
                }
            }
        }
    }
}
