/*
 * Runs OCR on an image file through a remote HTTP service. The image is posted as multipart form
 * data, the returned task id is polled on a status endpoint, and the recognized lines are joined
 * into one string. The classes in the first namespace mirror the JSON of the replies, with
 * property names matching its keys: OcrTaskInfo holds the submit reply and OcrResult holds the
 * status reply. OcrHelper keeps one HttpClient, created on first use and reused by later calls.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UltData.Helper;

#region Class OcrHelper

namespace UltData.Helper
{
    public class OcrTaskInfo
    {
        public int estimated_wait { get; set; }
        public int queue_position { get; set; }
        public string status { get; set; }
        public string task_id { get; set; }
        public string message { get; set; }
    }

    public class Paragraphs_resultItem
    {
        public List<int> words_result_idx { get; set; }
    }

    public class Words_resultItem
    {
        public string words { get; set; }
    }

    public class Raw_result
    {
        public int direction { get; set; }
        public int log_id { get; set; }
        public List<Paragraphs_resultItem> paragraphs_result { get; set; }
        public int paragraphs_result_num { get; set; }
        public List<Words_resultItem> words_result { get; set; }
        public int words_result_num { get; set; }
    }

    public class Data
    {
        public double execution_time { get; set; }
        public string status { get; set; }
        public int total_characters { get; set; }
        public int word_count { get; set; }
        public List<string> words { get; set; }
    }

    public class Result
    {
        public Data data { get; set; }
        public bool success { get; set; }
    }

    public class OcrResult
    {
        public Result result { get; set; }
        public string status { get; set; }
    }

    #endregion Classes
}

namespace UltData.Helper
{
    public class OcrHelper
    {
        /// <summary>
        /// Null until the first GetOcrStringAsync call creates it. Both private request methods
        /// rely on it already being set.
        /// </summary>
        private HttpClient _httpClient;

        private const string serverUrlTest = "https://ocr-test-api.service.example/api/ocr";
        private const string serverUrlNormal = "https://ocr-api.service.example/api/ocr";
        private ILog _logger = LogManager.GetLogger("OcrHelper");
        /// <summary>
        /// Set to serverUrlNormal at the start of each GetOcrStringAsync call, and read by both
        /// request methods as the base address.
        /// </summary>
        private string serverUrlUse = "";

        public OcrHelper()
        {
            _httpClient = null;
        }

        /// <summary>
        /// Returns the last HTTP status code as an int together with the text, or -2 with empty
        /// text when anything throws. Example: the submit answers 200 with a task id, the first two
        /// polls report a status other than completed, and the third reports "completed" with
        /// success true. The result is 200 with the words joined by newlines, after 6 s of waiting.
        /// A reply without a task id skips polling and returns the submit status with empty text.
        /// </summary>
        public async Task<(int resultStatus, string ocrText)> GetOcrStringAsync(string imagePath, string language = "CHN_ENG")
        {
            var ocrText = string.Empty;
            int resultStatus = 0;

            try
            {
                // 配置服务：测试、发布
                serverUrlUse = serverUrlNormal;

                // 创建http对象（单例）
                if (_httpClient == null)
                {
                    _httpClient = new HttpClient();
                }

                // 提交ocr任务
                // 取得任务id
                _logger.Info("OCR submit start: " + imagePath + ", " + language);
                var submitResult = await SubmitOcrTaskAsync(imagePath, language);
                // An empty body deserializes to null and a non-JSON body throws. Either way
                // control ends in the catch with -2.
                var oti = JsonConvert.DeserializeObject<OcrTaskInfo>(submitResult.Item1);

                _logger.Info($"OCR submit end: {oti.task_id}, {submitResult.Item1.Length}, {submitResult.Item2}");
                // A non-OK status is only logged and the body is still used. An error reply with
                // no task id therefore ends with that status and no text.
                if (submitResult.Item2 != HttpStatusCode.OK)
                {
                    _logger.Info($"OCR submit error: {oti.task_id}, {submitResult.Item1}, {submitResult.Item2}");
                }
                resultStatus = (int)submitResult.Item2;
                // 判断任务id是否存在
                if (!string.IsNullOrEmpty(oti.task_id))
                {
                    // 确认最多10次任务结果
                    for (int i = 0; i < 10; i++)
                    {
                        _logger.Info($"OCR query start: {i}");
                        var queryResult = await CheckTaskStatusAsync(oti.task_id);
                        var ocr = JsonConvert.DeserializeObject<OcrResult>(queryResult.Item1);
                        _logger.Info($"OCR query end: {i}, {ocr.status}, {queryResult.Item1.Length}, {queryResult.Item2}");
                        if (queryResult.Item2 != HttpStatusCode.OK)
                        {
                            _logger.Info($"OCR query error: {i}, {ocr.status}, {queryResult.Item1}, {queryResult.Item2}");
                        }
                        resultStatus = (int)queryResult.Item2;
                        // The comparison ignores case, so "Completed" also matches. A completed
                        // task whose success is false keeps polling until the ten tries run out.
                        if (ocr.status.Equals("completed", StringComparison.CurrentCultureIgnoreCase) && ocr.result.success)
                        {
                            _logger.Info($"OCR ok: {ocr.result.data.status}, {ocr.result.data.total_characters}, {ocr.result.data.execution_time}");
                            // Each entry of data.words becomes one line of the returned text.
                            ocrText = string.Join(Environment.NewLine, ocr.result.data.words);
                            break;
                        }

                        // Waits 3 s without blocking after each unfinished poll except the last. Ten polls can
                        // add up to 9 × 3 = 27 s of waiting.
                        if (i < 9)
                        {
                            await Task.Delay(3000);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("OCR ex: " + imagePath + ", " + language + ", " + ex.ToString());
                resultStatus = -2;
            }

            return (resultStatus, ocrText);
        }

        /// <summary>
        /// 提交ocr任务。
        /// </summary>
        private async Task<(string content, HttpStatusCode httpStatus)> SubmitOcrTaskAsync(string imagePath, string language = "CHN_ENG")
        {
            // The file stream stays open until the response arrives. The stream and the form
            // content are both disposed on return.
            using (FileStream fileStream = System.IO.File.OpenRead(imagePath))
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new StreamContent(fileStream), "file", System.IO.Path.GetFileName(imagePath));

                // The language code goes in a form field named "langu", next to the image part
                // named "file".
                content.Add(new StringContent(language), "langu");

                var response = await _httpClient.PostAsync(serverUrlUse, content);
                return (await response.Content.ReadAsStringAsync(), response.StatusCode);
            }
        }

        /// <summary>
        /// 查询任务状态是否完成。
        /// </summary>
        private async Task<(string content, HttpStatusCode httpStatus)> CheckTaskStatusAsync(string taskId)
        {
            // Polls a GET to the base address plus "/status/" and the task id, with the id
            // appended as is.
            var response = await _httpClient.GetAsync(serverUrlUse + "/status/" + taskId);
            return (await response.Content.ReadAsStringAsync(), response.StatusCode);
        }
    }
}
