/*
 * Turns text.txt into a bitmap of 5x5 colored squares, one per byte, and reads such a bitmap back
 * into decoded.txt. Encode reads each byte as Latin-1 and stores its difference from the previous
 * byte as three decimal digits. It maps each digit to a color and paints the digits as a square's
 * outer ring, middle ring and center, filling squares left to right, then top to bottom. Decode
 * walks the same grid, turns three sampled pixels back into digits, adds the previous decoded code
 * back and stops at a square whose pixels match none of the digit colors. Main loops a console
 * menu that picks between them.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;

namespace _EnIDe_coder
{
    class Program
    {
        /// <summary>
        /// Reads squares in the order Encode wrote them: row by row, five pixels apart, sampling
        /// the diagonal pixels at offsets 0, 1 and 2 from each square's corner, which fall on the
        /// outer ring, middle ring and center. prevnum carries the last decoded code across squares
        /// and rows, so the squares must be read in this order.
        /// </summary>
        static void Decode()
        {
            int prevnum = 0;

            try
            {
                Bitmap Pic = (Bitmap)Image.FromFile("encoded.bmp");
                StreamWriter decodedFile = null;

                try
                {
                    // Latin-1 writes each decoded code 0..255 back as the byte it came from, and the
                    // console gets those bytes as they are.
                    decodedFile = new StreamWriter("decoded.txt", false, System.Text.Encoding.GetEncoding("iso-8859-1"));
                    Console.OutputEncoding = decodedFile.Encoding;

                    string currentcolors = "";
                    // Stops at the first "---" square; if there is none, every square in the image
                    // is read.
                    for (int i = 0; i * 5 < Pic.Height; i++)
                    {
                        for (int n = 0; n * 5 < Pic.Width; n++)
                        {
                            Color mapColor = Pic.GetPixel(n * 5, i * 5);//outer color
                            currentcolors += colorToNum(mapColor);//color conversion
                            mapColor = Pic.GetPixel(n * 5 + 1, i * 5 + 1);
                            currentcolors += colorToNum(mapColor);
                            mapColor = Pic.GetPixel(n * 5 + 2, i * 5 + 2);
                            currentcolors += colorToNum(mapColor);//inner color

                            // A square whose three pixels all match no digit color marks the end,
                            // while a square with only some unmatched pixels makes int.Parse
                            // throw, which lands in the FormatException handler.
                            if (currentcolors == "---")//EOF datasquare
                            {
                                break;
                            }

                            // Reverses transmogrify by adding the previous character's code back,
                            // modulo 256. For example, 'b' (98) after 'c' (99) was stored as 255;
                            // 255 + 99 = 354, minus 256 gives 98 again.
                            int numtoASCII = (int.Parse(currentcolors) + prevnum) > 255 ? (int.Parse(currentcolors) + prevnum - 256) : (int.Parse(currentcolors) + prevnum);
                            char y = Convert.ToChar(numtoASCII);
                            decodedFile.Write(y);//put char after it's decoded from RBG
                            prevnum = numtoASCII;
                            Console.Write(y);
                            currentcolors = "";
                        }
                        // The inner break leaves currentcolors as "---", which this check uses to
                        // leave the row loop too; every other square resets it to empty.
                        if(currentcolors == "---")
                        {
                            break;
                        }
                    }

                    decodedFile.Close();
                    decodedFile.Dispose();
                    // Pauses so the printed text stays visible before returning to the menu.
                    Console.ReadKey();
                }
                catch (FormatException)
                {
                    Console.WriteLine("\nI found a square I cannot read. Are you sure 'encoded.bmp' was made by (E)ncode?");
                }
                catch
                {
                    // Every failure after the image loads, other than a FormatException, lands
                    // here, not only write errors.
                    Console.WriteLine("\nI encountered a problem while trying to write the 'decoded.txt' file. Could you check the Read/Write permissions in this location?");
                }
                finally
                {
                    decodedFile?.Dispose();
                    Pic.Dispose();
                }

            }
            catch
            {
                // Besides a failed image load, only an exception from the disposals in the inner
                // finally reaches here, since the inner catch-all takes every other one.
                Console.WriteLine("\nImage to decode not found. Are you sure you have an 'encoded.bmp' bitmap file in the location of the executable?");
            }
        }


        /// <summary>
        /// Pixels read back from a bitmap are not named colors, so Name holds the lowercase ARGB
        /// hex value. Each case is the hex form of the matching color in numToColor; for example,
        /// Navy is ff000080 and gives '7'. Any other color, white included, yields '-'.
        /// </summary>
        static char colorToNum(Color col)//converts color back to 0-9
        {

            switch(col.Name)
            {
                case "ffffff00":
                    return '0';
                case "ff008000":
                    return '1';
                case "ff00ffff":
                    return '2';
                case "fface1af":
                    return '3';
                case "ffffc0cb":
                    return '4';
                case "ffffa500":
                    return '5';
                case "ff0000ff":
                    return '6';
                case "ff000080":
                    return '7';
                case "ff800080":
                    return '8';
                case "ff000000":
                    return '9';
                default:
                    return '-';
            }
        }

        static void Encode()
        {
            try
            {
                //Set text to encode + create bitmap
                FileInfo TEXT = new FileInfo("text.txt");

                // Sizes the image to hold at least one square per byte. A 15n by 10n image has 3n
                // by 2n = 6n² squares, and the loop finds the smallest n with 150n² >= 25 times
                // the byte count, that is 6n² >= bytes, then adds one. For 10 bytes, n=2 gives 600
                // >= 250, so n becomes 3 and the image is 45 by 30 with 54 squares.
                int length = 5 * (int)TEXT.Length;
                int n = 1;//base for pixels per side of bitmap
                while (Math.Pow(n, 2) * (15 * 10) < length * 5)
                {
                    n++;
                }
                n++;

                Bitmap CodePic = new Bitmap(n*15, n*10);

                // Latin-1 reads each byte of the file as one code 0..255, whatever the text's encoding.
                StreamReader strmrd = new StreamReader("text.txt", System.Text.Encoding.GetEncoding("iso-8859-1"));

                int prevnum = 0;
                int num;
                int i = 0;
                // With Latin-1, Read returns one code 0..255 per byte, so i ends equal to the byte
                // count the sizing used.
                while (!strmrd.EndOfStream)
                {
                    int ascii = strmrd.Read();
                    num = transmogrify(ascii, prevnum);
                        // transmogrify returns 0..255, so three digits are always enough, one for
                        // each ring.
                        string threeDigitString = padToThree(num.ToString());//Only being done because this function only goes to three digits
                        Color outercircle = numToColor(threeDigitString[0]);
                        Color midcircle = numToColor(threeDigitString[1]);
                        Color innercircle = numToColor(threeDigitString[2]);

                        // Squares go left to right, then down: x is i*5 wrapped at the width 15n,
                        // and y is the row index i*5/(15n) times 5. With n = 3 (nine squares per
                        // row), i = 10 lands at x = 50 % 45 = 5 and y = 1*5 = 5, the second square
                        // of the second row.
                        makeCodeSquare(ref CodePic, i * 5 % (15*n), 15*n - i*5%(15*n) < 5 ? ((i * 5 + (15*n -i*5)) / (15*n) * 5 - 1) : i * 5 / (15*n) * 5, outercircle, midcircle, innercircle);
                    // The raw code, not the stored difference, becomes the reference for the next
                    // byte, matching Decode, which keeps the decoded code.
                    prevnum = ascii;

                    i++;

                }
                strmrd.Close();
                strmrd.Dispose();

                CodePic.Save("encoded.bmp");
                CodePic.Dispose();


                Console.WriteLine(" ");
                Console.WriteLine(i.ToString() + " characters");

                Console.ReadKey();
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine("\nText to encode not found. Are you sure you have an 'text.txt' text file in the location of the executable?");
            }
            catch
            {
                // Any failure besides a missing text file, whether in sizing, reading, drawing or
                // saving, ends up here.
                Console.WriteLine("\nI encountered a problem while trying to write the 'encoded.bmp' file. Could you check the Read/Write permissions in this location?");
            }
        }
        /// <summary>
        /// Stores the difference from the previous character's code, wrapped into 0..255. For
        /// example, 'c' (99) after 'a' (97) gives 2, and 'a' after 'c' gives 254. The first
        /// character is measured against 0.
        /// </summary>
        static int transmogrify(int num, int prevnum)
        {
            int output;
            if ((num - prevnum) < 0)
            {
                output = 256 + (num - prevnum);
            }
            else
            {
                output = num - prevnum;
            }
            return output;
        }
        

        /// <summary>
        /// Paints a 5x5 square with its top-left corner at (x, y), with i stepping x and n stepping
        /// y. Every border pixel gets outC, the center (2,2) gets inC, and the eight pixels between
        /// them get midC. Decode samples (0,0), (1,1) and (2,2), one pixel from each of these three
        /// regions.
        /// </summary>
        static void makeCodeSquare(ref Bitmap map, int x, int y, Color outC, Color midC, Color inC)
        {

            for (int i = 0; i < 5; i++)
            {
                for (int n = 0; n < 5; n++)
                {
                    if ((((n == 0 || n == 4)) || ((i == 0 || i == 4) && (n != 0 || n != 4)))) //outer circle
                    {
                        map.SetPixel(x + i, y + n, outC);
                        continue;
                    }
                    if ((i == 2 && n == 2))//innermost pixel
                    {
                        map.SetPixel(x + i, y + n, inC);
                        continue;
                    }
                    map.SetPixel(x + i, y + n, midC);//rest of the circle
                }
            }
        }

        /// <summary>
        /// Left-pads with zeros, so "7" becomes "007" and "42" becomes "042"; strings of three or
        /// more characters come back unchanged.
        /// </summary>
        static string padToThree(string num) //makes sure that the number has 3 digits
        {

            switch(num.Length)
            {
                case 1:
                    num = num.Insert(0, "00");
                    break;
                case 2:
                    num = num.Insert(0, "0");
                    break;
                default:
                    break;
            }
            return num;
        }

        /// <summary>
        /// Each digit's color must stay in step with the hex names in colorToNum, since Decode
        /// recognizes pixels only by those values; a non-digit gives white, which colorToNum reads
        /// as '-'.
        /// </summary>
        static Color numToColor(char num)
        {
            switch(num)
            {
                case '0':
                    return Color.FromName("Yellow");
                case '1':
                    return Color.FromName("Green");
                case '2':
                    return Color.FromName("Cyan");
                case '3':
                    return System.Drawing.ColorTranslator.FromHtml("#ACE1AF");
                case '4':
                    return Color.FromName("Pink");
                case '5':
                    return Color.FromName("Orange");
                case '6':
                    return Color.FromName("Blue");
                case '7':
                    return Color.FromName("Navy");
                case '8':
                    return Color.FromName("Purple");
                case '9':
                    return Color.FromName("Black");
                default:
                    return Color.FromName("White");
            }
        }
        

        /// <summary>
        /// Keys are case-sensitive: 'E' encodes, 'X' ends the process, and any other key, lowercase
        /// 'e' and 'x' included, runs Decode.
        /// </summary>
        static void Main(string[] args)
        {
            char ans = ' ';
            while(ans != 'N' && ans != 'E' && ans!='X')
            {
                Console.WriteLine("\nDo you want to (E)ncode text.txt file or (D)ecode encoded.bmp file? You can also just e(X)it.");
                ans = Console.ReadKey().KeyChar;
                if (ans == 'E')
                {
                    Encode();
                }
                else if(ans == 'X')
                {
                    Environment.Exit(0);
                }
                else
                {
                    Decode();
                }
                // Resetting ans keeps the loop condition true, so the menu repeats after every run
                // until X exits.
                ans = ' ';
           }
        }
    }
}
