/*
 * Drains every pending OpenGL ES error code and, if any were queued, throws one EngineException
 * listing each code's number and name.
 */
using OpenTK.Graphics.ES11;

internal class GlErrorChecker
{
    public static void CheckErrors()
    {
        string output = "";
        All error;
        for (error = GL.GetError(); error != 0; error = GL.GetError())
        {
            output += "\t" + (int)error + " " + error;
        }

        if (output != "")
        {
            throw new EngineException("OpenGL Error - " + output);
        }
    }
}
