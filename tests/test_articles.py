# Categories, articles, the static pages written from the templates, the rebuild and search.
# The tests run in order on one site: each builds on what the one before made.
import os
import re
from conftest import alert


def test_add_article_needs_a_category(site):
    s = site.admin()
    for page in ["Gmadd.aspx", "Gmlists.aspx"]:
        assert alert(site.get(s, "/gblog/" + page).text) == "没有建立分类，请先添加文章分类!"


def test_add_and_list_categories(site):
    s = site.admin()
    assert alert(site.category(s, "").text) == "分类名不能为空!"
    assert alert(site.category(s, "新闻").text) == "添加分类成功!"
    site.category(s, "技术")
    listing = site.get(s, "/gblog/Gmclasslist.aspx").text
    assert "value='新闻'" in listing and "a=editclass&classoid=2" in listing
    assert 'value="2">技术</option>' in site.file("gblog/plugin/classoption.html")
    assert "$分类2$" in site.file("gblog/plugin/plugin.xml")
    assert "/html/1/index.html" in site.file("gblog/plugin/navigation.html")


def test_add_article_publishes_pages(site):
    s = site.admin()
    r = site.article(s, 1, "第一篇", author="作者", tags="甲,乙", description="简介一", contents="<p>正文一</p>")
    assert "Gmpagelist.ashx?page=1&classs=1" in r.url and "/html/1/view_1.html" in r.text
    view = site.get(s, "/html/1/view_1.html").text
    assert "<title>第一篇 - Gblog</title>" in view and "<p>正文一</p>" in view and "新闻 | 作者 |" in view
    assert '<a href="/search.aspx?tag=%e7%94%b2"' in view and 'name="aid" value="1"' in view
    for page in ["/html/1/index.html", "/html/1/index1.html"]:
        listing = site.get(s, page).text
        assert "<title>新闻 - Gblog</title>" in listing and '<a href="/html/1/view_1.html"' in listing
    front = site.get(s, "/index.html").text
    assert "<title>Gblog</title>" in front and '<a href="/html/2/index.html">技术</a>' in front
    assert "Gmadd.aspx" in site.get(s, "/gblog/Gmadd.aspx").url


def test_add_article_refusals(site):
    s = site.admin()
    assert alert(site.article(s, 1, "").text) == "文章标题不能为空!"
    assert alert(site.article(s, "", "无分类").text) == "请选择分类!"
    assert "无分类" not in site.get(s, "/search.aspx?key=无分类").text.split("</h1>")[1]


def test_article_page_number_follows_category_count(site):
    s = site.admin()
    for i in range(2, 12):
        site.article(s, 1, "文章%d" % i, tags="丙", description="简介%d" % i)
    site.article(s, 2, "技术一", tags="丙", contents="技术正文")
    listing = site.get(s, "/gblog/Gmlists.aspx?classid=1").text
    assert "[ID:11]" in listing and "Gmedit.aspx?aid=11&page=2&classid=1" in listing
    assert "?page=1&classid=1'>上一页</a> 下一页" in listing
    page1 = site.get(s, "/gblog/Gmlists.aspx?classid=1&page=1").text
    assert "[ID:10]" in page1 and "[ID:11]" not in page1 and "?page=2&classid=1'>下一页" in page1
    assert "文章11" in site.file("html/1/index2.html") and "文章11" not in site.file("html/1/index1.html")


def test_edit_article(site):
    s = site.admin()
    form = site.get(s, "/gblog/Gmedit.aspx?aid=1&page=1&classid=1").text
    assert 'value="第一篇"' in form and "&lt;p>正文一&lt;/p>" in form.replace("&gt;", ">")
    r = site.postback(s, "/gblog/Gmedit.aspx?aid=1&page=1&classid=1",
                      {"title": "第一篇改", "author": "作者", "tags": "甲", "contents": "新正文", "condition": "2"})
    assert "Writeaid=1&edit=y" in r.url
    assert "新正文" in site.file("html/1/view_1.html") and "第一篇改" in site.file("html/1/index1.html")


def test_rename_and_delete_category(site):
    s = site.admin()
    site.category(s, "临时")
    site.article(s, 3, "临时文章")
    assert site.exists("html/3/view_13.html")
    r = site.post(s, "/gblog/Gconfigin.ashx?a=editclass&classoid=3", {"classname": "改名&新"})
    assert alert(r.text) == "分类修改成功!" and "改名&新" in site.file("gblog/plugin/navigation.html")
    site.article(s, 3, "改名后的文章")
    assert site.exists("html/3/view_14.html")
    assert alert(site.get(s, "/gblog/Gconfigin.ashx?a=delclass&classoid=3").text) == "删除分类及相关文章成功!"
    assert not site.exists("html/3") and "改名" not in site.file("gblog/plugin/classoption.html")
    assert "临时文章" not in site.get(s, "/search.aspx?key=临时").text


def test_delete_article(site):
    s = site.admin()
    r = site.get(s, "/gblog/Gconfigin.ashx?a=delaxml&aid=2&page=1&classid=9")
    assert alert(r.text) == "错误，缺少内部数量参数!" and "删除文章成功" not in r.text and site.exists("html/1/view_2.html")
    r = site.get(s, "/gblog/Gconfigin.ashx?a=delaxml&aid=2&page=1'x&classid=1")
    assert alert(r.text) == "删除文章成功!" and "page=1%27x'" in r.text
    assert not site.exists("html/1/view_2.html")
    assert "[ID:2]" not in site.get(s, "/gblog/Gmlists.aspx?classid=1&page=1").text


def test_rebuild_everything(site):
    s = site.admin()
    os.remove(os.path.join(site.root, "html/1/view_3.html"))
    r = site.get(s, "/gblog/Gupdate.ashx")
    assert "更新完成" in r.text
    assert "文章3" in site.file("html/1/view_3.html") and "技术正文" in site.file("html/2/view_12.html")


def test_search_by_key_tag_and_date(site):
    s = site.browser()
    key = site.get(s, "/search.aspx?key=技术").text
    assert "搜索“技术”查询结果\n</title>" in key and "/html/2/view_12.html" in key
    tag = site.get(s, "/search.aspx?tag=丙").text
    titles = re.findall(r"target='_blank'>([^<]*)</a></h3>", tag)
    assert titles == ["技术一", "文章11", "文章10", "文章9", "文章8", "文章7", "文章6", "文章5", "文章4", "文章3"]
    assert "?tag=%e4%b8%99&wid=3" in tag
    more = re.findall(r"target='_blank'>([^<]*)</a></h3>", site.get(s, "/search.aspx?tag=丙&wid=3").text)
    assert more == []
    date = site.get(s, "/search.aspx?date=" + site.file("html/1/view_1.html").split("作者 | ")[1][:7]).text
    assert "技术一" in date and "<h3>" not in site.get(s, "/search.aspx?date=1999-01").text
    assert "没有查询参数" in site.get(s, "/search.aspx").text


def test_search_without_database(site):
    db = os.path.join(site.root, "App_Data/gblog.db")
    os.rename(db, db + ".away")
    try:
        for query in ["key=技术", "tag=丙", "date=2026"]:
            r = site.get(site.browser(), "/search.aspx?" + query)
            assert r.status_code == 200 and "查询结果" in r.text and "<h3>" not in r.text
    finally:
        os.replace(db + ".away", db)
